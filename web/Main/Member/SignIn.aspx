<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Member.Meta("会员登录"); %>
</head>
<body>
<%
    Partial.Member.Head("会员登录");
    Partial.Member.SignIn();
    Partial.Common.Foot();
%>
</body>
</html>
