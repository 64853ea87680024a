<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("系统设置"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.Setup();
    Partial.Common.Foot();
%>
</body>
</html>
