<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
            if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        Belsalia.Extand.ResultData Result = Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, FileId, 3).PopemEdit
            ? Process._File.DoEdit(FileId, Ticket.UserId, Belsalia.Current.UserAddress, Request.Form["Name"], Request.Form["Remark"],
                Request.Form["Topic"] == "1", Request.Form["Vote"] == "1", Tags)
            : new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        Partial.Dialog.DialogResult("Edit", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Soft.Meta("软件"); %>
</head>
<body>
<% Partial.Soft.Edit(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
<% } %>
