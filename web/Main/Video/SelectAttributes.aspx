<%@ Page Language="C#" %><% Partial.Video.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
