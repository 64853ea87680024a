<%@ Page Language="C#" %><%
    if (Request.HttpMethod == "POST")
    {
        int ClassId = Belsalia.Base.ToInt(Request.Form["ClassId"]), StorageId = Belsalia.Base.ToInt(Request.Form["StorageId"]), FolderId = Belsalia.Base.ToInt(Request.Form["FolderId"]);
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
            if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        Belsalia.Extand.ResultData Result = Process._File.DoWrite(StorageId, FolderId, Request.Form["Name"], "txt", Request.Form["Remark"], Tags);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Result.Result == 0 ? Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/Board/Default.aspx?ClassId=" + ClassId)
            : Belsalia.Current.Path + "Main/Board/Post.aspx?ClassId=" + ClassId + "&StorageId=" + StorageId + "&FolderId=" + FolderId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Board.Meta("公告"); %>
</head>
<body>
<% Partial.Common.Result(); Partial.Board.Post(Belsalia.Base.ToInt(Request.QueryString["ClassId"]), Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
<% } %>
