<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("同组同级用户"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Personal.UserSame(Process.User.GetTicket(false).UserId, Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20);
    Partial.Common.Foot();
%>
</body>
</html>
