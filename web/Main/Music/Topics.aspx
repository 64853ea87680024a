<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<% Partial.Music.Topics(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Math.Max(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 1), 10); %>
</body>
</html>
