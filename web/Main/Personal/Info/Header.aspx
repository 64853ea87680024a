<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.Personal.Taskbar();
        Belsalia.Extand.ResultData Result = Process.User.DoSetHeader(Request.Files["UploadFile"], Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Belsalia.Current.Path + "Main/Personal/Info/Header.aspx");
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("头像设置"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Personal.InfoHeader(Process.User.GetTicket(false).UserId);
    Partial.Common.Foot();
%>
</body>
</html>
