<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户信息"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.UserDetail(Belsalia.Base.ToInt(Request.QueryString["UserId"]));
    Partial.Common.Foot();
%>
</body>
</html>
