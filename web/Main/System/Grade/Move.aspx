<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.GradeMove(Belsalia.Base.ToInt(Request.Form["GradeId"]));
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Grade.DoMove(Belsalia.Base.ToInt(Request.Form["GradeId"]), Belsalia.Base.ToInt(Request.Form["TargetId"]), Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Grade/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("转移用户分组"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.GradeMove(Belsalia.Base.ToInt(Request.QueryString["GradeId"]));
    Partial.Common.Foot();
%>
</body>
</html>
