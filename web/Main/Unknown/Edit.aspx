<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
            if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        Belsalia.Extand.ResultData Result = !Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, FileId, 3).PopemEdit
            ? new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" }
            : Belsalia.Base.ToInt(Request.QueryString["Type"]) != 0 ? Process._File.DoRewrite(FileId, Request.Form["Name"], Request.Form["Remark"], Tags)
            : Process._File.DoEdit(FileId, Ticket.UserId, Belsalia.Current.UserAddress, Request.Form["Name"], Request.Form["Remark"],
                Request.Form["Topic"] == "1", Request.Form["Vote"] == "1", Tags);
        Partial.Dialog.DialogResult("Edit", Result.Result == 0 ? "true" : "false", Result.Message, Result.Result == 0 ? "if (window.opener) window.opener.location.reload();" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Unknown.Meta(ClassName, ClassName); %>
</head>
<body>
<% Partial.Unknown.Edit(ClassName, Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["Type"])); %>
</body>
</html>
<% } %>
