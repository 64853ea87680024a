<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("阅读消息"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Personal.MessageDetail(Belsalia.Base.ToInt(Request.QueryString["MessageId"]));
    Partial.Common.Foot();
%>
</body>
</html>
