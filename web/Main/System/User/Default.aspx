<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户管理"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.UserSummary(Request.QueryString["Key"], Belsalia.Base.ToInt(Request.QueryString["GradeId"]), Belsalia.Base.ToInt(Request.QueryString["LevelId"]), Belsalia.Base.ToInt(Request.QueryString["PageId"]), Belsalia.Base.ToInt(Request.QueryString["PageSize"]) > 0 ? Belsalia.Base.ToInt(Request.QueryString["PageSize"]) : 20, Request.QueryString["Order"]);
    Partial.Common.Foot();
%>
</body>
</html>
