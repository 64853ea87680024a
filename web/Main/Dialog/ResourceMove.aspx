<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        // The selection (ResourcesId and ResourcesType, two comma lists) as the thread takes it, id → type, without what the user may not move.
        string[] Ids = (Request.Form["ResourcesId"] ?? "").Split(','), Types = (Request.Form["ResourcesType"] ?? "").Split(',');
        int UserId = Process.User.GetTicket(false).UserId;
        System.Collections.Hashtable Resources = new System.Collections.Hashtable();
        for (int i = 0; i < Ids.Length && i < Types.Length; i++)
            if (Belsalia.Component.SqlDbPopem.Exists(UserId, Belsalia.Base.ToInt(Ids[i]), Belsalia.Base.ToInt(Types[i])).PopemEdit) Resources[Ids[i]] = Types[i];
        Belsalia.Current.Session("EasyFRMS_Thread", new Process.ThreadMove(Belsalia.Base.ToInt(Request.Form["StorageId"]), Belsalia.Base.ToInt(Request.Form["FolderId"]), Request.Form["SameMode"] == "1", Resources));
        Partial.Dialog.DialogResult("ResourceMove", "true", "正在移动文件资源……", "PollThread('ResourceMove');");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceMove(Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"]), Request.QueryString["ResourcesId"], Request.QueryString["ResourcesType"], Belsalia.Base.ToInt(Request.QueryString["SameMode"])); %>
</body>
</html>
<% } %>
