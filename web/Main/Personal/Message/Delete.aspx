<%@ Page Language="C#" %><%
    Partial.Personal.Taskbar();
    Belsalia.Extand.ResultData Result = Process.Message.DoDelete(Request.Params["MessagesId"]);
    Belsalia.Current.Session("EasyFRMS_Result", Result);
    Response.Redirect(Belsalia.Current.Path + "Main/Personal/Message/Inbox.aspx");
%>
