<%@ Page Language="C#" %><%
    Partial.System.Taskbar();
    Partial.System.ExtandEdit(Belsalia.Base.ToInt(Request.QueryString["ExtandId"]));
    Response.Clear();
    Belsalia.Current.Session("EasyFRMS_Result", Process.Extand.DoDelete(Belsalia.Base.ToInt(Request.QueryString["ExtandId"]), Request.QueryString["VerityId"]));
    Response.Redirect(Belsalia.Current.Path + "Main/System/Extand/Default.aspx");
%>
