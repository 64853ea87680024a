<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.Personal.Taskbar();
        int BirthdayYear = Belsalia.Base.IsNull(Request.Form["BirthdayYear"]) ? 1800 : Belsalia.Base.ToInt(Request.Form["BirthdayYear"]);
        int BirthdayMonth = Belsalia.Base.IsNull(Request.Form["BirthdayMonth"]) ? 1 : Belsalia.Base.ToInt(Request.Form["BirthdayMonth"]);
        int BirthdayDay = Belsalia.Base.IsNull(Request.Form["BirthdayDay"]) ? 1 : Belsalia.Base.ToInt(Request.Form["BirthdayDay"]);
        Belsalia.Data.SHashTable Extand = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
        {
            if (Key == null || !Key.StartsWith("UserExtand")) continue;
            Belsalia.Component.DbExtand Item = Belsalia.Component.SqlDbExtand.Detail(Belsalia.Base.ToInt(Key.Replace("UserExtand", "")));
            if (Item != null && !Belsalia.Base.IsNull(Request.Form[Key])) Extand.Add(Item.Name, Request.Form[Key]);
        }
        Belsalia.Extand.ResultData Result = Process.User.DoSetInfo(Belsalia.Base.ToInt(Request.Form["Sex"]),
            Belsalia.Base.ToDateTime(BirthdayYear + "-" + BirthdayMonth + "-" + BirthdayDay), Request.Form["Email"], Extand, Request.Form["VerityId"]);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Belsalia.Current.Path + "Main/Personal/Info/Info.aspx");
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.Personal.Meta("基本资料"); %>
</head>
<body>
<%
    Partial.Personal.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.Personal.InfoBase(Process.User.GetTicket(false).UserId);
    Partial.Common.Foot();
%>
</body>
</html>
