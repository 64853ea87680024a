<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.FolderQueryCopy(Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"]), Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"], Belsalia.Base.ToInt(Request.QueryString["SameMode"])); %>
</body>
</html>
