<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Board.Meta("公告"); %>
</head>
<body>
<% Partial.Board.FolderQuery(Belsalia.Base.ToInt(Request.QueryString["ClassId"]), Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
