<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Soft.Default(Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
    Partial.Common.Foot();
%>
</body>
</html>
