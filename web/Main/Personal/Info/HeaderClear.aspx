<%@ Page Language="C#" %><%
    Partial.Personal.Taskbar();
    Belsalia.Extand.ResultData Result = Process.User.DoSetClear(Request.QueryString["VerityId"]);
    Belsalia.Current.Session("EasyFRMS_Result", Result);
    Response.Redirect(Belsalia.Current.Path + "Main/Personal/Info/Header.aspx");
%>
