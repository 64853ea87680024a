<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户分组"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.GradeSummary();
    Partial.Common.Foot();
%>
</body>
</html>
