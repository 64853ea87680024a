<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("环境检测"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.Status();
    Partial.Common.Foot();
%>
</body>
</html>
