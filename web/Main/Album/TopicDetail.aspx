<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Album.Meta("相册"); %>
</head>
<body>
<% Partial.Album.TopicDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
