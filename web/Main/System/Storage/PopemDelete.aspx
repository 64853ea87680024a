<%@ Page Language="C#" %><%
    int StorageId = Belsalia.Base.ToInt(Request.QueryString["StorageId"]);
    Partial.System.Taskbar();
    Partial.System.StoragePopemAdd(StorageId);
    Belsalia.Extand.ResultData Result = Process.Storage.DoDeletePopem(StorageId, Belsalia.Base.ToInt(Request.QueryString["OwnerId"]), Belsalia.Base.ToInt(Request.QueryString["OwnerType"]), Request.QueryString["Mode"] == "1", Request.QueryString["VerityId"]);
    Belsalia.Current.Session("EasyFRMS_Result", Result);
    Response.Redirect(Belsalia.Current.Path + "Main/System/Storage/Popem.aspx?StorageId=" + StorageId);
%>
