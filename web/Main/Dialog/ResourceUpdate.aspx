<%@ Page Language="C#" %><%
    int ResourceId = Belsalia.Base.ToInt(Request.Params["ResourceId"]), ResourceType = Belsalia.Base.ToInt(Request.Params["ResourceType"]);
    if (Request.HttpMethod == "POST")
    {
        HttpPostedFile File = Request.Files.Count > 0 ? Request.Files[0] : null;
        Belsalia.Extand.ResultData Result = new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        if (File == null) Result.Message = "请选择文件";
        else if (Belsalia.Component.SqlDbPopem.Exists(Process.User.GetTicket(false).UserId, ResourceId, 3).PopemEdit)
            Result = Process._File.DoUpdate(ResourceId, System.IO.Path.GetFileName(File.FileName), File);
        Partial.Dialog.DialogResult("ResourceUpdate", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceUpdate(ResourceId, ResourceType); %>
</body>
</html>
<% } %>
