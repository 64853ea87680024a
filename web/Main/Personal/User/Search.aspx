<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("查找用户"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Personal.UserSearch(Request.QueryString["Key"], Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20, Request.QueryString["Order"]);
    Partial.Common.Foot();
%>
</body>
</html>
