<%@ Page Language="C#" %><!DOCTYPE html>
<html>
<head>
<% Partial.Default.Meta(); %>
</head>
<body>
<%
    Partial.Default.Taskbar();
    Partial.Common.Navigation();
    Partial.Default.BoardDetail(Belsalia.Base.ToInt(Request.QueryString["FileId"]));
    Partial.Common.Foot();
%>
</body>
</html>
