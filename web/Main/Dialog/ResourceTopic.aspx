<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceTopic(Belsalia.Base.ToInt(Request.QueryString["ResourceId"]), Belsalia.Base.ToInt(Request.QueryString["ResourceType"]), Math.Max(1, Belsalia.Base.ToInt(Request.QueryString["PageId"])), 10); %>
</body>
</html>
