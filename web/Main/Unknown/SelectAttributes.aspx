<%@ Page Language="C#" %><%
    string ClassName = Request.QueryString["ClassName"];
    if (Belsalia.Component.SqlDbClass.GetId(ClassName) <= 0) { Response.StatusCode = 404; Response.Write("栏目不存在"); Response.End(); }
    Partial.Unknown.SelectAttributes(ClassName, Belsalia.Base.ToInt(Request.QueryString["ClassId"]));
%>
