<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Process._File.DoPostTopic(FileId, Request.Form["Name"], Request.Form["Remark"]));
        Response.Redirect(Belsalia.Current.Path + "Main/Unknown/Topics.aspx?ClassName=" + HttpUtility.UrlEncode(ClassName) + "&FileId=" + FileId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Unknown.Meta(ClassName, ClassName); %>
</head>
<body>
<% Partial.Unknown.TopicPost(ClassName, Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
<% } %>
