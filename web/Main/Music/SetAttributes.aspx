<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<% Partial.Music.SetAttributes(Request.QueryString["FilesId"], Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
</body>
</html>
