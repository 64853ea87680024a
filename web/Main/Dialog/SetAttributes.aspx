<%@ Page Language="C#" %><%
    // Saves a category's batch-tag form (<Class>/SetAttributes.htm): the chosen tags go onto each selected file with
    // the calls Process._File.DoEdit makes; a field left empty is not applied.
    Belsalia.Component.DbTicket Ticket = Process.User.GetTicket(false);
    Belsalia.Data.SHashTable Tags = new Belsalia.Data.SHashTable();
    foreach (string Key in Request.Form.AllKeys)
        if (Key != null && Key.StartsWith("Attribute")) Tags[Key.Substring(9)] = Request.Form[Key];
    bool Success = true;
    string Message = "";
    foreach (string Id in Belsalia.Base.GetStrings(Request.Form["FilesId"]))
    {
        Belsalia.Component.DbFile File = Belsalia.Component.SqlDbFile.Detail(Belsalia.Base.ToInt(Id));
        if (File == null) continue;
        bool CanEdit = Belsalia.Component.SqlDbPopem.Exists(Ticket.UserId, File.FileId, 3).PopemEdit;
        Success = Success && CanEdit;
        Message += HttpUtility.HtmlEncode(File.Name) + "：" + (CanEdit ? "设置标签成功" : "您没有编辑此资源的权限") + "<br />";
        if (!CanEdit) continue;
        foreach (string Key in Tags.Keys)
        {
            if (Belsalia.Base.ToInt(Key) <= 0 || Belsalia.Base.IsNull(Tags.GetString(Key))) continue;
            Belsalia.Component.SqlDbFile.RemoveTag(File.FileId, Belsalia.Base.ToInt(Key), null);
            foreach (string Tag in Belsalia.Base.GetStrings(Tags.GetString(Key)))
                if (!Belsalia.Base.IsNull(Tag)) Belsalia.Component.SqlDbFile.SetTag(File.FileId, Belsalia.Base.ToInt(Key), File.OwnerId, Tag);
        }
    }
    Partial.Dialog.DialogResult("SetAttributes", Success ? "true" : "false", Message, Success ? "if (window.opener) window.opener.location.reload();" : "");
%>
