<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Broswer.Meta("文件管理"); %>
</head>
<body>
<%
    Partial.Broswer.Taskbar();
    Partial.Common.Navigation();
    Partial.Broswer.Default(Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"]), Request.QueryString["Keyword"]);
    Partial.Common.Foot();
%>
</body>
</html>
