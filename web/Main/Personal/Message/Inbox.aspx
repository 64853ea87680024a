<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("收件箱"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Personal.MessageInbox(Request.QueryString["Key"], Process.User.GetTicket(false).UserId, Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20);
    Partial.Common.Foot();
%>
</body>
</html>
