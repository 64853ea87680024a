<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Document.Meta("文档"); %>
</head>
<body>
<% Partial.Document.TopicDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["TopicId"])); %>
</body>
</html>
