<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ExtandAdd();
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Extand.DoAdd(Request.Form["Name"], Request.Form["Remark"], Belsalia.Base.ToInt(Request.Form["Type"]), Request.Form["Required"] == "1", Request.Form["DefaultValue"], Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Extand/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("新增用户扩展属性"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.ExtandAdd();
    Partial.Common.Foot();
%>
</body>
</html>
