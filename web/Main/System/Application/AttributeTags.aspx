<%@ Page Language="C#" %><%
    int AttributeId = Belsalia.Base.ToInt(Request.QueryString["AttributeId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ApplicationAttributeTags(null, AttributeId, 1, 20, null);
        Belsalia.Extand.ResultData Result = Request.Form["Do"] == "Remove"
            ? Process.Class.DoAttributeRemoveTags(Request.Form["TagId"], Request.Form["VerityId"])
            : Process.Class.DoAttributeAddTags(Request.Form["Tags"], AttributeId, Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("标签管理"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ApplicationAttributeTags(Request.QueryString["Key"], AttributeId, Belsalia.Base.ToInt(Request.QueryString["PageId"]), 20, Request.QueryString["Order"]);
    Partial.Common.Foot();
%>
</body>
</html>
