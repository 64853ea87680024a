<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Document.Meta("文档"); %>
</head>
<body>
<% Partial.Document.SetAttributes(Request.QueryString["FilesId"], Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
</body>
</html>
