<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Album.Meta("相册"); %>
</head>
<body>
<% Partial.Album.SetAttributes(Request.QueryString["FilesId"], Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
</body>
</html>
