<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Video.Meta("视频"); %>
</head>
<body>
<% Partial.Video.SetAttributes(Request.QueryString["FilesId"], Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
</body>
</html>
