<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        // The selection (ResourcesId and ResourcesType, two comma lists) as the thread takes it, id → type, without what the user may not delete.
        string[] Ids = (Request.Form["ResourcesId"] ?? "").Split(','), Types = (Request.Form["ResourcesType"] ?? "").Split(',');
        int UserId = Process.User.GetTicket(false).UserId;
        System.Collections.Hashtable Resources = new System.Collections.Hashtable();
        for (int i = 0; i < Ids.Length && i < Types.Length; i++)
            if (Belsalia.Component.SqlDbPopem.Exists(UserId, Belsalia.Base.ToInt(Ids[i]), Belsalia.Base.ToInt(Types[i])).PopemEdit) Resources[Ids[i]] = Types[i];
        Belsalia.Current.Session("EasyFRMS_Thread", new Process.ThreadDelete(Resources));
        Partial.Dialog.DialogResult("ResourceDelete", "true", "正在删除文件资源……", "PollThread('ResourceDelete');");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceDelete(Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"]); %>
</body>
</html>
<% } %>
