<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户分级信息"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.LevelDetail(Belsalia.Base.ToInt(Request.QueryString["LevelId"]));
    Partial.Common.Foot();
%>
</body>
</html>
