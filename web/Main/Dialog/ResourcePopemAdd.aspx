<%@ Page Language="C#" %><%
    int ResourceId = Belsalia.Base.ToInt(Request.Params["ResourceId"]), ResourceType = Belsalia.Base.ToInt(Request.Params["ResourceType"]);
    int OwnerId = Belsalia.Base.ToInt(Request.Params["OwnerId"]), OwnerType = Belsalia.Base.ToInt(Request.Params["OwnerType"]);
    if (Request.HttpMethod == "POST")
    {
        Belsalia.Extand.ResultData Result = new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        if (Belsalia.Component.SqlDbPopem.Exists(Process.User.GetTicket(false).UserId, ResourceId, ResourceType).PopemEdit)
            Result = Process.Popem.DoAdd(ResourceId, ResourceType, OwnerId, OwnerType, Request.Form["PopemCreate"] == "1", Request.Form["PopemWrite"] == "1",
                Request.Form["PopemEdit"] == "1", Request.Form["PopemRead"] == "1", Request.Form["PopemDownload"] == "1", Request.Form["Mode"] == "1");
        Partial.Dialog.DialogResult("ResourcePopemAdd", Result.Result == 0 ? "true" : "false", Result.Message,
            Result.Result == 0 ? "window.location.href = '" + Belsalia.Current.Path + "Main/Dialog/ResourcePopem.aspx?ResourceId=" + ResourceId + "&ResourceType=" + ResourceType + "';" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourcePopemAdd(ResourceId, ResourceType); %>
</body>
</html>
<% } %>
