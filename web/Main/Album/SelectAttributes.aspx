<%@ Page Language="C#" %><% Partial.Album.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
