<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<% Partial.Music.Logs(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
