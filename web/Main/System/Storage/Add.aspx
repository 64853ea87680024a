<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.StorageAdd();
        Belsalia.Extand.ResultData Result = Process.Storage.DoAdd(Request.Form["Name"], Request.Form["Remark"], Request.Form["Path"], Belsalia.Base.ToLong(Request.Form["Capacity"]) * 1048576, Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Storage/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("新增存储设备"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.StorageAdd();
    Partial.Common.Foot();
%>
</body>
</html>
