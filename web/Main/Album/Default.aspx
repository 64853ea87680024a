<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Album.Meta("相册"); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Album.Default(Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
    Partial.Common.Foot();
%>
</body>
</html>
