<%@ Page Language="C#" %><% Partial.Soft.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
