<%@ Page Language="C#" %><%
    Partial.Member.JoinIn();
    Response.Clear();
%><!DOCTYPE html>
<html>
<head>
<% Partial.Member.Meta("新用户注册"); %>
</head>
<body>
<%
    Partial.Member.Head("新用户注册");
    Partial.Member.JoinIned();
    Partial.Common.Foot();
%>
</body>
</html>
