<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.Personal.Taskbar();
        Belsalia.Extand.ResultData Result = Process.User.DoSetSafe(Request.Form["OldPass"], Request.Form["Password"], Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Belsalia.Current.Path + "Main/Personal/Info/Safe.aspx");
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("修改密码"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Personal.InfoSafe(Process.User.GetTicket(false).UserId);
    Partial.Common.Foot();
%>
</body>
</html>
