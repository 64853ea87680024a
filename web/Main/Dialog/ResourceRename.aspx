<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        // The selection (ResourcesId and ResourcesType, two comma lists) as the thread takes it, id → type, without what the user may not rename.
        string[] Ids = (Request.Form["ResourcesId"] ?? "").Split(','), Types = (Request.Form["ResourcesType"] ?? "").Split(',');
        int UserId = Process.User.GetTicket(false).UserId;
        System.Collections.Hashtable Resources = new System.Collections.Hashtable();
        for (int i = 0; i < Ids.Length && i < Types.Length; i++)
            if (Belsalia.Component.SqlDbPopem.Exists(UserId, Belsalia.Base.ToInt(Ids[i]), Belsalia.Base.ToInt(Types[i])).PopemEdit) Resources[Ids[i]] = Types[i];
        Belsalia.Current.Session("EasyFRMS_Thread", new Process.ThreadRename(Request.Form["Name"], Belsalia.Base.ToInt(Request.Form["Numeric"]), Request.Form["FolderMode"] == "1", Resources));
        Partial.Dialog.DialogResult("ResourceRename", "true", "正在重命名文件资源……", "PollThread('ResourceRename');");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceRename(Request.QueryString["Name"], Belsalia.Base.ToInt(Request.QueryString["Numeric"]), Belsalia.Base.ToInt(Request.QueryString["FolderMode"]), Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"]); %>
</body>
</html>
<% } %>
