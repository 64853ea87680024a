<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ExtandEdit(Belsalia.Base.ToInt(Request.Form["ExtandId"]));
        Response.Clear();
        int ExtandId = Belsalia.Base.ToInt(Request.Form["ExtandId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Request.Form["Do"] == "DeleteItems"
            ? Process.Extand.DoDeleteItems(ExtandId, Request.Form["ExtandItem"], Request.Form["VerityId"])
            : Process.Extand.DoAddItems(ExtandId, Request.Form["Items"], Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Extand/Detail.aspx?ExtandId=" + ExtandId));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("用户扩展属性信息"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ExtandDetail(Belsalia.Base.ToInt(Request.QueryString["ExtandId"]));
    Partial.Common.Foot();
%>
</body>
</html>
