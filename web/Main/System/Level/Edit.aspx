<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.LevelEdit(Belsalia.Base.ToInt(Request.Form["LevelId"]));
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Level.DoEdit(Belsalia.Base.ToInt(Request.Form["LevelId"]), Request.Form["Name"], Request.Form["Remark"], Request.Form["Lock"] == "1", Request.Form["SetConfig"] == "1", Request.Form["SetUser"] == "1", Request.Form["SetRegister"] == "1", Request.Form["SetFile"] == "1", Belsalia.Base.ToLong(Request.Form["Capacity"]) * 1048576, Request.Form["IsDefault"] == "1", Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Level/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改用户分级"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.LevelEdit(Belsalia.Base.ToInt(Request.QueryString["LevelId"]));
    Partial.Common.Foot();
%>
</body>
</html>
