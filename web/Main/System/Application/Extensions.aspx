<%@ Page Language="C#" %><%
    int ClassId = Belsalia.Base.ToInt(Request.QueryString["ClassId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ApplicationExtensions(ClassId);
        Belsalia.Extand.ResultData Result = Request.Form["Do"] == "Remove"
            ? Process.Class.DoRemoveExtensions(ClassId, Request.Form["Extensions"], Request.Form["VerityId"])
            : Process.Class.DoAddExtensions(ClassId, Request.Form["Name"], Request.Form["Extensions"], Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("扩展名管理"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ApplicationExtensions(ClassId);
    Partial.Common.Foot();
%>
</body>
</html>
