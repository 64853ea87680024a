<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Video.Meta("视频"); %>
</head>
<body>
<% Partial.Video.Topics(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Math.Max(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 1), 10); %>
</body>
</html>
