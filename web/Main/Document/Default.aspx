<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Document.Meta("文档"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Document.Default(Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
    Partial.Common.Foot();
%>
</body>
</html>
