<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.Topics(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Math.Max(Belsalia.Base.ToInt(Request.QueryString["PageId"]), 1), 10); %>
</body>
</html>
