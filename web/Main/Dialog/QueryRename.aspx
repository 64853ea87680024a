<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.QueryRename(Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"]); %>
</body>
</html>
