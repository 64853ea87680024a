<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int FileId = Belsalia.Base.ToInt(Request.Form["FileId"]);
        Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
        Belsalia.Current.Session("EasyFRMS_Result", Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, FileId, 3).PopemEdit
            ? Process.Popem.DoEdit(FileId, 3, Belsalia.Base.ToInt(Request.Form["OwnerId"]), Belsalia.Base.ToInt(Request.Form["OwnerType"]), Request.Form["PopemCreate"] == "1",
                Request.Form["PopemWrite"] == "1", Request.Form["PopemEdit"] == "1", Request.Form["PopemRead"] == "1", Request.Form["PopemDownload"] == "1", false)
            : new Belsalia.Extand.ResultData { Result = 4, Message = "您没有编辑此资源的权限" });
        Response.Redirect(Belsalia.Current.Path + "Main/Music/Popem.aspx?FileId=" + FileId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Music.Meta("音乐"); %>
</head>
<body>
<% Partial.Music.PopemEdit(Belsalia.Base.ToInt(Request.QueryString["FileId"]), Belsalia.Base.ToInt(Request.QueryString["OwnerId"]), Belsalia.Base.ToInt(Request.QueryString["OwnerType"])); %>
</body>
</html>
<% } %>
