<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceTopicDetail(Belsalia.Base.ToInt(Request.QueryString["ResourceId"]), Belsalia.Base.ToInt(Request.QueryString["ResourceType"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
