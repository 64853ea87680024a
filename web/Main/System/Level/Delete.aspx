<%@ Page Language="C#" %><%
    Partial.System.Taskbar();
    Partial.System.LevelEdit(Belsalia.Base.ToInt(Request.QueryString["LevelId"]));
    Response.Clear();
    Belsalia.Current.Session("EasyFRMS_Result", Process.Level.DoDelete(Belsalia.Base.ToInt(Request.QueryString["LevelId"]), Request.QueryString["VerityId"]));
    Response.Redirect(Belsalia.Current.Path + "Main/System/Level/Default.aspx");
%>
