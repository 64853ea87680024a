<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        Partial.System.Taskbar();
        Partial.System.UserEdit(Belsalia.Base.ToInt(Request.Form["UserId"]));
        Response.Clear();
        Belsalia.Data.SHashTable Extand = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
        {
            if (Key == null || !Key.StartsWith("UserExtand")) continue;
            Belsalia.Component.DbExtand Item = Belsalia.Component.SqlDbExtand.Detail(Belsalia.Base.ToInt(Key.Replace("UserExtand", "")));
            if (Item != null && !Belsalia.Base.IsNull(Request.Form[Key])) Extand.Add(Item.Name, Request.Form[Key]);
        }
        Belsalia.Current.Session("EasyFRMS_Result", Process.User.DoEdit(Belsalia.Base.ToInt(Request.Form["UserId"]), Request.Form["Password"], Belsalia.Base.ToInt(Request.Form["Sex"]),
            Belsalia.Base.ToDateTime(Request.Form["BirthdayYear"] + "-" + Request.Form["BirthdayMonth"] + "-" + Request.Form["BirthdayDay"]), Request.Form["Email"],
            Belsalia.Base.ToInt(Request.Form["GradeId"]), Belsalia.Base.ToInt(Request.Form["LevelId"]), Belsalia.Base.ToLong(Request.Form["Capacity"]) * 1048576,
            Extand, Request.Files["UploadFile"], Request.Form["VerityId"]));
        Response.Redirect(Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/System/User/Default.aspx"));
    }
%><!DOCTYPE html>
<html>
<head>
<% Partial.System.Meta("修改用户"); %>
</head>
<body>
<%
    Partial.System.Taskbar();
    Partial.Common.Navigation();
    Partial.Common.Result();
    Partial.System.UserEdit(Belsalia.Base.ToInt(Request.QueryString["UserId"]));
    Partial.Common.Foot();
%>
</body>
</html>
