<%@ Page Language="C#" %><%
    int TagId = Belsalia.Base.ToInt(Request.QueryString["TagId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ApplicationAttributeTagEdit(TagId);
        Belsalia.Extand.ResultData Result = Process.Class.DoAttributeEditTag(TagId, Request.Form["Name"], Request.Form["Near"],
            Belsalia.Base.ToInt(Request.Form["Vouch"]), Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改标签"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ApplicationAttributeTagEdit(TagId);
    Partial.Common.Foot();
%>
</body>
</html>
