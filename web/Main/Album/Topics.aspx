<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Album.Meta("相册"); %>
</head>
<body>
<% Partial.Album.Topics(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Math.Max(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 1), 10); %>
</body>
</html>
