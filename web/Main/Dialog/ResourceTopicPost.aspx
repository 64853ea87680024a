<%@ Page Language="C#" %><%
    int ResourceId = Belsalia.Base.ToInt(Request.Params["ResourceId"]), ResourceType = Belsalia.Base.ToInt(Request.Params["ResourceType"]);
    if (Request.HttpMethod == "POST")
    {
        Belsalia.Extand.ResultData Result = Process._File.DoPostTopic(ResourceId, Request.Form["Name"], Request.Form["Remark"]);
        Partial.Dialog.DialogResult("ResourceTopicPost", Result.Result == 0 ? "true" : "false", Result.Message,
            Result.Result == 0 ? "window.location.href = '" + Belsalia.Current.Path + "Main/Dialog/ResourceTopic.aspx?ResourceId=" + ResourceId + "&ResourceType=" + ResourceType + "';" : "");
    }
    else
    {
%><!DOCTYPE html>
<html>
<head>
<% Partial.Dialog.Meta(); %>
</head>
<body>
<% Partial.Dialog.ResourceTopicPost(ResourceId, ResourceType); %>
</body>
</html>
<% } %>
