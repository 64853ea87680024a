<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户分组信息"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.GradeDetail(Belsalia.Base.ToInt(Request.QueryString["GradeId"]));
    Partial.Common.Foot();
%>
</body>
</html>
