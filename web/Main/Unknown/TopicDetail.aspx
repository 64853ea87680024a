<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Unknown.Meta(ClassName, ClassName); %>
</head>
<body>
<% Partial.Unknown.TopicDetail(ClassName, Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
