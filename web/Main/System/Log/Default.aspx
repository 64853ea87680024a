<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("操作日志"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.LogSummary(Belsalia.Base.ToInt(Request.QueryString["OwnerId"]), Belsalia.Base.ToInt(Request.QueryString["RelationId"]),
        Belsalia.Base.ToInt(Request.QueryString["RelationType"]), Belsalia.Base.ToInt(Request.QueryString["OperateType"]),
        Request.QueryString["StartDate"], Request.QueryString["EndDate"], Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20);
    Partial.Common.Foot();
%>
</body>
</html>
