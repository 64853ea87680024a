<%@ Page Language="C#" %><%
    int StorageId = Belsalia.Base.ToInt(Request.QueryString["StorageId"]);
    int OwnerId = Belsalia.Base.ToInt(Request.Params["OwnerId"]), OwnerType = Belsalia.Base.ToInt(Request.Params["OwnerType"]);
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.StoragePopemAdd(StorageId);
        Belsalia.Extand.ResultData Result = Process.Storage.DoAddPopem(Belsalia.Base.ToInt(Request.Form["StorageId"]), OwnerId, OwnerType, Request.Form["PopemCreate"] == "1", Request.Form["PopemWrite"] == "1",
            Request.Form["PopemEdit"] == "1", Request.Form["PopemRead"] == "1", Request.Form["PopemDownload"] == "1", Request.Form["Mode"] == "1", Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/Storage/Popem.aspx?StorageId=" + StorageId));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("添加存储设备权限"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.StoragePopemAdd(StorageId);
    Partial.Common.Foot();
%>
</body>
</html>
