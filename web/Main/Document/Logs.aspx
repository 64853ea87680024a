<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Document.Meta("文档"); %>
</head>
<body>
<% Partial.Document.Logs(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
