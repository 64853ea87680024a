<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.TopicDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
