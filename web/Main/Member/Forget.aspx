<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Member.Meta("找回密码"); %>
</head>
<body>
<%
    Partial.Member.Head("找回密码");
    Partial.Member.Forget();
    Partial.Common.Foot();
%>
</body>
</html>
