<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceDetail(Belsalia.Base.ToInt(Request.QueryString["ResourceId"]), Belsalia.Base.ToInt(Request.QueryString["ResourceType"])); %>
</body>
</html>
