<%@ Page Language="C#" %><%
    Partial.System.Taskbar();
    Partial.System.UserEdit(Belsalia.Base.ToInt(Request.QueryString["UserId"]));
    Response.Clear();
    Belsalia.Current.Session("EasyFRMS_Result", Process.User.DoDelete(Belsalia.Base.ToInt(Request.QueryString["UserId"]), Request.QueryString["VerityId"]));
    Response.Redirect(Belsalia.Current.Path + "Main/System/User/Default.aspx");
%>
