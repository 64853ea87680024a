<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("选择收件人"); %>
</head>
<body>
<% Partial.System.UserGetRecvs(Request.QueryString["Key"], Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20); %>
</body>
</html>
