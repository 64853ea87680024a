<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.GradeEdit(Belsalia.Base.ToInt(Request.Form["GradeId"]));
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Grade.DoEdit(Belsalia.Base.ToInt(Request.Form["GradeId"]), Request.Form["Name"], Request.Form["Remark"], Request.Form["IsDefault"] == "1", Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Grade/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改用户分组"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.GradeEdit(Belsalia.Base.ToInt(Request.QueryString["GradeId"]));
    Partial.Common.Foot();
%>
</body>
</html>
