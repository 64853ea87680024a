<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Board.Meta("公告"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Board.Default(Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
    Partial.Common.Foot();
%>
</body>
</html>
