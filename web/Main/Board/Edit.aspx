<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
            if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        Belsalia.Extand.ResultData Result = Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, FileId, 3).PopemEdit
            ? Process._File.DoRewrite(FileId, Request.Form["Name"], Request.Form["Remark"], Tags)
            : new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        Partial.Dialog.DialogResult("Edit", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Board.Meta("公告"); %>
</head>
<body>
<% Partial.Board.Edit(Belsalia.Base.ToInt(Request.QueryString["FileId"])); %>
</body>
</html>
<% } %>
