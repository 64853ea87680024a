<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Board.Meta("公告"); %>
</head>
<body>
<% Partial.Board.Popem(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
