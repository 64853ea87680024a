<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.Personal.Taskbar();
        Belsalia.Extand.ResultData Result = Process.Message.DoAdd(Request.Form["Name"], Request.Form["Remark"], Request.Form["RecvsName"], Request.Form["ResourcesId"], Request.Form["ResourcesType"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Belsalia.Current.Path + "Main/Personal/Message/Post.aspx");
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("发送消息"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Personal.MessagePost(Request.QueryString["Name"], Request.QueryString["RecvsId"], Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"]);
    Partial.Common.Foot();
%>
</body>
</html>
