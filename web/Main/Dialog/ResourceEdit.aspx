<%@ Page Language="C#" %><%
    int ResourceId = Belsalia.Base.ToInt(Request.Params["ResourceId"]), ResourceType = Belsalia.Base.ToInt(Request.Params["ResourceType"]);
    if (Request.HttpMethod == "POST")
    {
        Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
        Belsalia.Extand.ResultData Result = new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys) if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        if (Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, ResourceId, ResourceType).PopemEdit)
            Result = ResourceType == 3 ? Process._File.DoEdit(ResourceId, Ticket.UserId, Belsalia.Current.UserAddress, Request.Form["Name"], Request.Form["Remark"], Request.Form["Topic"] == "1", Request.Form["Vote"] == "1", Tags)
                : Process.Folder.DoEdit(ResourceId, Ticket.UserId, Belsalia.Current.UserAddress, Request.Form["Name"], Request.Form["Remark"]);
        Partial.Dialog.DialogResult("ResourceEdit", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
        Belsalia.Component.DbFile File = ResourceType == 3 ? Belsalia.Component.SqlDbFile.Detail(ResourceId) : null;
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<%
        // The form of ResourceEdit.htm closes after the file's attribute fields (Template/Dialog/EditAttributes.htm).
        Partial.Dialog.ResourceEdit(ResourceId, ResourceType);
        Response.Write(Process.Class.GetEditAttributes(File == null ? 0 : ResourceId, File == null ? 0 : File.ClassId, "Dialog", false));
%>
</body>
</html>
<% } %>
