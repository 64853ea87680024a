<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ExtandEdit(Belsalia.Base.ToInt(Request.Form["ExtandId"]));
        Response.Clear();
        Belsalia.Current.Session("EasyFRMS_Result", Process.Extand.DoEdit(Belsalia.Base.ToInt(Request.Form["ExtandId"]), Request.Form["Name"], Request.Form["Remark"], Belsalia.Base.ToInt(Request.Form["Type"]), Request.Form["Required"] == "1", Request.Form["DefaultValue"], Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Extand/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改用户扩展属性"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.ExtandEdit(Belsalia.Base.ToInt(Request.QueryString["ExtandId"]));
    Partial.Common.Foot();
%>
</body>
</html>
