<%@ Page Language="C#" %><%
    Belsalia.Extand.ResultData Result = Process.User.DoSignIn(Request.Form["Username"], Request.Form["Password"], Request.Form["Remember"] == "true", Request.Form["VerityId"]);
    if (Result.Result == 0)
    {
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/Personal/Default.aspx"));
    }
    else
    {
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Belsalia.Current.Path + "Main/Member/SignIn.aspx?d=" + DateTime.Now.ToFileTime());
    }
%>
