<%@ Page Language="C#" %><%
    Partial.System.Taskbar();
    Partial.System.UserEdit(Belsalia.Base.ToInt(Request.QueryString["UserId"]));
    Response.Clear();
    Belsalia.Current.Session("EasyFRMS_Result", Process.User.DoClear(Belsalia.Base.ToInt(Request.QueryString["UserId"]), Request.QueryString["VerityId"]));
    Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/User/Detail.aspx?UserId=" + Belsalia.Base.ToInt(Request.QueryString["UserId"])));
%>
