<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Process._File.DoPostTopic(FileId, Request.Form["Name"], Request.Form["Remark"]));
        Response.Redirect(Belsalia.Current.Path + "Main/Video/Topics.aspx?FileId=" + FileId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Video.Meta("视频"); %>
</head>
<body>
<% Partial.Video.TopicPost(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
<% } %>
