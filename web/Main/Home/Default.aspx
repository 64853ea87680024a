<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Home.Meta("个人主页"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Home.Default(Belsalia.Base.ToInt(Request.QueryString["UserId"]));
    Partial.Common.Foot();
%>
</body>
</html>
