<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<% Partial.Music.TopicDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
