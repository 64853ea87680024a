<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("选择用户分组"); %>
</head>
<body>
<% Partial.System.GradeGetOwners(); %>
</body>
</html>
