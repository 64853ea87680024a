<%@ Page Language="C#" %><%
    Belsalia.Current.Cookie("EasyFRMS_Ticket", null, DateTime.Now.AddHours(1));
    Belsalia.Current.Session("EasyFRMS_Ticket", null);
    Response.Redirect(Belsalia.Current.Path + "Default.aspx");
%>
