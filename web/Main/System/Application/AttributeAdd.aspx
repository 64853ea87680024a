<%@ Page Language="C#" %><%
    int ClassId = Belsalia.Base.ToInt(Request.QueryString["ClassId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.ApplicationAttributeAdd(ClassId);
        Belsalia.Extand.ResultData Result = Process.Class.DoAddAttribute(ClassId, Request.Form["Name"], Request.Form["Remark"],
            Belsalia.Base.ToInt(Request.Form["Type"]), Request.Form["Required"] == "1", Request.Form["DefaultValue"], Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Attributes.aspx?ClassId=" + ClassId));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("新增属性"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.System.ApplicationAttributeAdd(ClassId);
    Partial.Common.Foot();
%>
</body>
</html>
