<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int StorageId = Belsalia.Base.ToInt(Request.Form["StorageId"]), FolderId = Belsalia.Base.ToInt(Request.Form["FolderId"]);
        bool Success = true;
        string Message = "";
        for (int i = 0; i < Request.Files.Count; i++)
        {
            HttpPostedFile File = Request.Files[i];
            string Filename = System.IO.Path.GetFileName(File.FileName);
            Belsalia.Extand.ResultData Result = Process._File.DoUpload(StorageId, FolderId, Filename, File);
            Success = Success && Result.Result == 0;
            Message += HttpUtility.HtmlEncode(Filename) + "：" + Result.Message + "<br />";
        }
        Partial.Dialog.DialogResult("FileUpload", Success ? "true" : "false", Message, Success ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.FileUpload(Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
<% } %>
