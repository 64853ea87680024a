<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Music.Default(Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
    Partial.Common.Foot();
%>
</body>
</html>
