<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Member.Meta("新用户注册"); %>
</head>
<body>
<%
    Partial.Member.Head("新用户注册");
    Partial.Member.UnJoinIn();
    Partial.Common.Foot();
%>
</body>
</html>
