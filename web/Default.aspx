<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Default.Meta(); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Default.Content("公告");
    Partial.Common.Foot();
%>
</body>
</html>
