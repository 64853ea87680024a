<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.LevelMove(Belsalia.Base.ToInt(Request.Form["LevelId"]));
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Level.DoMove(Belsalia.Base.ToInt(Request.Form["LevelId"]), Belsalia.Base.ToInt(Request.Form["TargetId"]), Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Level/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("转移用户分级"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.LevelMove(Belsalia.Base.ToInt(Request.QueryString["LevelId"]));
    Partial.Common.Foot();
%>
</body>
</html>
