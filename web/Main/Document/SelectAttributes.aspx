<%@ Page Language="C#" %><% Partial.Document.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
