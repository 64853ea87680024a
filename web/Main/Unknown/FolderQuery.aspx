<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Unknown.Meta(ClassName, ClassName); %>
</head>
<body>
<% Partial.Unknown.FolderQuery(ClassName, Belsalia.Base.ToInt(Request.QueryString["ClassId"]), Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
