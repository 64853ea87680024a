<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Document.Meta("文档"); %>
</head>
<body>
<% Partial.Document.Topics(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Math.Max(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 1), 10); %>
</body>
</html>
