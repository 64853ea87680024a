<%@ Page Language="C#" %><%
    Partial.System.Taskbar();
    Partial.System.GradeEdit(Belsalia.Base.ToInt(Request.QueryString["GradeId"]));
    Response.Clear();
    Belsalia.Current.Session("EasyFRMS_Result", Process.Grade.DoDelete(Belsalia.Base.ToInt(Request.QueryString["GradeId"]), Request.QueryString["VerityId"]));
    Response.Redirect(Belsalia.Current.Path + "Main/System/Grade/Default.aspx");
%>
