<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("存储设备权限"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.StoragePopem(Belsalia.Base.ToInt(Request.QueryString["StorageId"]));
    Partial.Common.Foot();
%>
</body>
</html>
