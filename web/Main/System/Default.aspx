<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("控制面板"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.Default();
    Partial.Common.Foot();
%>
</body>
</html>
