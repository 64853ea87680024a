<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("选择用户"); %>
</head>
<body>
<% Partial.System.UserGetOwners(Request.QueryString["Key"], Belsalia.Base.ToInt(Request.QueryString["PageId"]), 10, "GetOwners({0});"); %>
</body>
</html>
