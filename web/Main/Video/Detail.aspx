<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Video.Meta("视频"); %>
</head>
<body>
<% Partial.Video.Detail(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
