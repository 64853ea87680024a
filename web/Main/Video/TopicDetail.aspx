<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Video.Meta("视频"); %>
</head>
<body>
<% Partial.Video.TopicDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
