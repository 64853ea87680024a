<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.Edit(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
