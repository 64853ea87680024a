<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("在线用户"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Personal.UserOnline(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20);
    Partial.Common.Foot();
%>
</body>
</html>
