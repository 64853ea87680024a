<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("个人空间"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Personal.Default();
    Partial.Common.Foot();
%>
</body>
</html>
