<%@ Page Language="C#" %><%
    int AttributeId = Belsalia.Base.ToInt(Request.QueryString["AttributeId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ApplicationAttributeEdit(AttributeId);
        Belsalia.Extand.ResultData Result = Process.Class.DoEditAttribute(AttributeId, Request.Form["Name"], Request.Form["Remark"],
            Belsalia.Base.ToInt(Request.Form["Type"]), Request.Form["Required"] == "1", Request.Form["DefaultValue"], Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改属性"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ApplicationAttributeEdit(AttributeId);
    Partial.Common.Foot();
%>
</body>
</html>
