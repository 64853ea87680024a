<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Process._File.DoPostTopic(FileId, Request.Form["Name"], Request.Form["Remark"]));
        Response.Redirect(Belsalia.Current.Path + "Main/Soft/Topics.aspx?FileId=" + FileId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.TopicPost(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
<% } %>
