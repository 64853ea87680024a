<%@ Page Language="C#" %><%
    int StorageId = Belsalia.Base.ToInt(Request.QueryString["StorageId"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.StorageEdit(StorageId);
        Belsalia.Extand.ResultData Result = Process.Storage.DoEdit(Belsalia.Base.ToInt(Request.Form["StorageId"]), Request.Form["Name"], Request.Form["Remark"], Request.Form["Path"], Belsalia.Base.ToLong(Request.Form["Capacity"]) * 1048576, Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Storage/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改存储设备"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.StorageEdit(StorageId);
    Partial.Common.Foot();
%>
</body>
</html>
