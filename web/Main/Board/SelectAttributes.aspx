<%@ Page Language="C#" %><% Partial.Board.SelectAttributes(Belsalia.Base.ToInt(Request.QueryString["ClassId"])); %>
