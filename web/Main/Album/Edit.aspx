<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Album.Meta("相册"); %>
</head>
<body>
<% Partial.Album.Edit(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
