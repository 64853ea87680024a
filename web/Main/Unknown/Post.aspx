<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
    if (Request.HttpMethod == "POST")
    {
        int ClassId = Belsalia.Base.ToInt(Request.Form["ClassId"]), StorageId = Belsalia.Base.ToInt(Request.Form["StorageId"]), FolderId = Belsalia.Base.ToInt(Request.Form["FolderId"]);
        Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
        foreach (string Key in Request.Form.AllKeys)
            if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
        Belsalia.Extand.ResultData Result = Process._File.DoWrite(StorageId, FolderId, Request.Form["Name"], "text", Request.Form["Remark"], Tags);
        Belsalia.Current.Session("EasyFRMS_Result", Result);
        Response.Redirect(Result.Result == 0 ? Process.Common.GetReturnUrl(Belsalia.Current.Path + "Main/Unknown/Default.aspx?ClassName=" + HttpUtility.UrlEncode(ClassName) + "&ClassId=" + ClassId)
            : Belsalia.Current.Path + "Main/Unknown/Post.aspx?ClassName=" + HttpUtility.UrlEncode(ClassName) + "&ClassId=" + ClassId + "&StorageId=" + StorageId + "&FolderId=" + FolderId);
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Unknown.Meta(ClassName, ClassName); %>
</head>
<body>
<% Partial.Common.Result(); Partial.Unknown.Post(ClassName, Belsalia.Base.ToInt(Request.QueryString["ClassId"]), Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"])); %>
</body>
</html>
<% } %>
