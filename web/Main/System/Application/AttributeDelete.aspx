<%@ Page Language="C#" %><%
    int AttributeId = Belsalia.Base.ToInt(Request.QueryString["AttributeId"]);
    Partial.System.Taskbar();
    Partial.System.ApplicationAttributeEdit(AttributeId);
    Belsalia.Extand.ResultData Result = Process.Class.DoDeleteAttribute(AttributeId, Request.QueryString["VerityId"]);
    Belsalia.Current.Session("EasyFRMS_Result", Result);
    Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Application/Default.aspx"));
%>
