<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.SetAttributes(Request.QueryString["FilesId"], Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
</body>
</html>
