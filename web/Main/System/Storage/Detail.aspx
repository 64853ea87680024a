<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("存储设备"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.StorageDetail(Belsalia.Base.ToInt(Request.QueryString["StorageId"]));
    Partial.Common.Foot();
%>
</body>
</html>
