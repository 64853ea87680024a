<%@ Page Language="C#" %><%
    int StorageId = Belsalia.Base.ToInt(Request.QueryString["StorageId"]);
    Partial.System.Taskbar();
    Partial.System.StorageEdit(StorageId);
    Belsalia.Extand.ResultData Result = Process.Storage.DoDelete(StorageId, Request.QueryString["VerityId"]);
    Belsalia.Current.Session("EasyFRMS_Result", Result);
    Response.Redirect(Belsalia.Current.Path + "Main/System/Storage/Default.aspx");
%>
