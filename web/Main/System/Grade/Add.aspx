<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.GradeAdd();
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Grade.DoAdd(Request.Form["Name"], Request.Form["Remark"], Request.Form["IsDefault"] == "1", Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Grade/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("新增用户分组"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.GradeAdd();
    Partial.Common.Foot();
%>
</body>
</html>
