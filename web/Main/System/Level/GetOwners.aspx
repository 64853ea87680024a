<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("选择用户分级"); %>
</head>
<body>
<% Partial.System.LevelGetOwners(); %>
</body>
</html>
