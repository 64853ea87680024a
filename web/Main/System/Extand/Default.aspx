<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户扩展属性"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ExtandSummary();
    Partial.Common.Foot();
%>
</body>
</html>
