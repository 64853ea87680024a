<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.UserCreate();
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.User.DoCreate(Request.Form["Usernames"], Request.Form["Password"], Belsalia.Base.ToInt(Request.Form["GradeId"]), Belsalia.Base.ToInt(Request.Form["LevelId"]), Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/User/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("创建用户"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.UserCreate();
    Partial.Common.Foot();
%>
</body>
</html>
