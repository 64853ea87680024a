<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Belsalia.Extand.ResultData Result = Process.Folder.DoCreate(Belsalia.Base.ToInt(Request.Form["StorageId"]), Belsalia.Base.ToInt(Request.Form["FolderId"]), Request.Form["Name"], Request.Form["Remark"], Request.Form["VerityId"]);
        Partial.Dialog.DialogResult("FolderCreate", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.FolderCreate(Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
<% } %>
