<%@ Page Language="C#" %><% Partial.Music.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
