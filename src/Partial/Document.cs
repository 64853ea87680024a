/*
 * Builds the HTML for the document pages by loading template files under Template\Document,
 * filling in placeholders and writing the result straight to the current HTTP response. Whole-page
 * values use tokens such as $FileId$. Row values use R[Column] tokens, built from each result
 * table's column names and filled with HTML-encoded cell text. List views use split templates:
 * they write the header, then one filled copy of the item part per row, then the footer, so output
 * order follows the order of the Write calls. Most methods look up the viewer's permission record
 * for the file to decide whether download links are hidden by an inline style.
 */
namespace Partial
{
    using Process;
    using Belsalia;
    using Belsalia.Component;
    using Belsalia.Data;
    using Belsalia.Handler;
    using global::System;
    using global::System.Text;
    using global::System.Web;

    /// <summary>
    /// Every member is a static method and the class has no fields, so each call depends only on
    /// its arguments, the request context and the data layer.
    /// </summary>
    public class Document
    {
        public static void Meta(string Title)
        {
            // Each method passes an expiry one hour ahead of now as the template lookup's second
            // argument.
            string templatePath = Current.PhysicalPath + @"Template\Document\Meta.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            // When IsNull is false the page title becomes "Title - SiteName", so "Report" with a
            // site name of "Files" gives "Report - Files". Otherwise only the site name is used.
            builder.Replace("$Title$", (Belsalia.Base.IsNull(Title) ? "" : (Title + " - ")) + Setting.Name);
            builder.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(builder.ToString());
        }
        public static void Default(int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // The page size comes from a cookie. Further down, a parsed value of 0 or less falls
            // back to 24, so a cookie of "50" gives 50 rows and "0" gives 24.
            int pageSize = Belsalia.Base.ToInt(Current.Cookie("_LISTVIEW_DOCUMENT_PAGESIZE"));
            string order = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_DOCUMENT_ORDER"));
            string templatePath = Current.PhysicalPath + @"Template\Document\Default.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$ClassId$", ClassId.ToString());
            // The date range placeholders are always cleared, so this view never starts with a
            // date filter.
            builder.Replace("$StartDate$", "");
            builder.Replace("$EndDate$", "");
            builder.Replace("$Ticket$", (ticket.UserId > 0) ? "true" : "false");
            // Any visitor whose ticket has a user id of 0 or less gets an inline display:none on
            // owner-only elements instead of an empty string.
            builder.Replace("$JustOwner$", (ticket.UserId > 0) ? "" : "style=\"display:none;\"");
            // Fetches the first page of the file list for this class with the cookie's sort order
            // and returns ready-made HTML for the $Files$ slot.
            builder.Replace("$Files$", Process._File.GetFileList(null, null, "Document", ClassId, "", "", 0, 0, 1, (pageSize > 0) ? pageSize : 24, order));
            HttpContext.Current.Response.Write(builder.ToString());
            // Stores the current URL in session under this key only after the list has been
            // written to the response.
            Current.Session("EasyFRMS_Return", Current.Url);
        }
        public static void SelectAttributes(int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // Attribute rows drive the outer loop. Each attribute is written with the alternating
            // template part and followed at once by its own items, so the output interleaves each
            // attribute with its items.
            SDataSet set = SqlDbAttribute.List(ClassId);
            string templatePath = Current.PhysicalPath + @"Template\Document\SelectAttributes.htm";
            TemplateDataList list = WebCache.GetTemplateDataList(templatePath, DateTime.Now.AddHours(1.0));
            list.Header.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(list.Header.ToString());
            for (int i = 0; i < set.RowCount; i++)
            {
                // Runs one query per attribute row, fetching page 1 with at most 50 items, sorted
                // by Vouch descending and then Name ascending.
                SDataSet items = SqlDbAttribute.GetItems(null, set.GetInt(i, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");
                StringBuilder builder = new StringBuilder(list.Alternating.ToString());
                builder.Replace("$Local$", Current.Path);
                for (int j = 0; j < set.Tables[0].Columns.Count; j++)
                {
                    // Placeholders whose column is missing from the result stay in the output
                    // unchanged. Values are HTML-encoded before insertion.
                    builder.Replace("R[" + set.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(set.GetString(i, set.Tables[0].Columns[j].ColumnName)));
                }
                HttpContext.Current.Response.Write(builder.ToString());
                for (int k = 0; k < items.RowCount; k++)
                {
                    StringBuilder builder2 = new StringBuilder(list.Item.ToString());
                    builder2.Replace("$Local$", Current.Path);
                    for (int m = 0; m < items.Tables[0].Columns.Count; m++)
                    {
                        builder2.Replace("R[" + items.Tables[0].Columns[m].ColumnName + "]", HttpUtility.HtmlEncode(items.GetString(k, items.Tables[0].Columns[m].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(builder2.ToString());
                }
            }
            list.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(list.Footer.ToString());
        }

        public static void Detail(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // A null result means the viewer has no permission record for this file, so every
            // download link on the page is hidden.
            DbPopem popem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
            DbFile file = SqlDbFile.Detail(FileId);
            SHashTable tags = Process._File.GetTags(FileId);
            string templatePath = Current.PhysicalPath + @"Template\Document\Detail.htm";
            TemplateRepeater repeater = WebCache.GetTemplateRepeater(templatePath, DateTime.Now.AddHours(1.0));
            // A read event is logged only when the file exists. A missing file still renders the
            // header with blank fields and the tag list.
            if (file != null)
            {
                Process.Log.Append(file.Name, "浏览文件（" + file.Name + "）", ticket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
            }
            repeater.Header.Replace("$Local$", Current.Path);
            repeater.Header.Replace("$FileId$", FileId.ToString());
            repeater.Header.Replace("$Name$", (file == null) ? "" : HttpUtility.HtmlEncode(file.Name));
            // The remark is converted with ToHTML rather than HtmlEncode, so its markup handling
            // differs from the Name field above it.
            repeater.Header.Replace("$Remark$", (file == null) ? "" : Belsalia.Base.ToHTML(file.Remark));
            repeater.Header.Replace("$OwnerId$", (file == null) ? "" : file.OwnerId.ToString());
            repeater.Header.Replace("$OwnerName$", (file == null) ? "" : file.OwnerName);
            repeater.Header.Replace("$Extension$", (file == null) ? "" : (file.Type + "(" + file.Extension + ")"));
            repeater.Header.Replace("$LengthName$", (file == null) ? "" : Belsalia.Base.ToSize(file.Length));
            repeater.Header.Replace("$First$", (file == null) ? "" : file.First.ToString());
            repeater.Header.Replace("$Last$", (file == null) ? "" : file.Last.ToString());
            // Download links show only when a permission record exists and its PopemDownload flag
            // is set. In every other case they get display:none.
            repeater.Header.Replace("$CanDownload$", popem != null && popem.PopemDownload ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(repeater.Header.ToString());
            // Writes one item per tag key, in the order the hashtable returns its keys.
            foreach (string key in tags.Keys)
            {
                StringBuilder builder = new StringBuilder(repeater.Item.ToString());
                builder.Replace("$Local$", Current.Path);
                builder.Replace("R[Name]", key);
                builder.Replace("R[Value]", tags.GetString(key));
                HttpContext.Current.Response.Write(builder.ToString());
            }
            repeater.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(repeater.Footer.ToString());
        }

        public static void Logs(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            DbPopem popem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
            // Takes a fixed first page of 12 log entries filtered to this file and to
            // file-category logs. This view has no paging.
            SDataSet set = SqlDbLog.List(0, null, FileId, (int)DbLogMaster.File, 0, null, null, 0, 1, 12);
            string templatePath = Current.PhysicalPath + @"Template\Document\Logs.htm";
            TemplateRepeater repeater = WebCache.GetTemplateRepeater(templatePath, DateTime.Now.AddHours(1.0));
            repeater.Header.Replace("$Local$", Current.Path);
            repeater.Header.Replace("$FileId$", FileId.ToString());
            repeater.Header.Replace("$CanDownload$", popem != null && popem.PopemDownload ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(repeater.Header.ToString());
            for (int i = 0; i < set.RowCount; i++)
            {
                StringBuilder builder = new StringBuilder(repeater.Item.ToString());
                builder.Replace("$Local$", Current.Path);
                for (int j = 0; j < set.Tables[0].Columns.Count; j++)
                {
                    builder.Replace("R[" + set.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(set.GetString(i, set.Tables[0].Columns[j].ColumnName)));
                }
                HttpContext.Current.Response.Write(builder.ToString());
            }
            repeater.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(repeater.Footer.ToString());
        }

        public static void Topics(int FileId, int PageId, int PageSize)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            DbPopem popem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
            // The topics come back already paged by PageId and PageSize. The same set later
            // supplies the page count for the footer pager.
            SDataSet set = SqlDbFile.GetTopics(FileId, PageId, PageSize);
            DbFile file = SqlDbFile.Detail(FileId);
            string templatePath = Current.PhysicalPath + @"Template\Document\Topics.htm";
            TemplateDataList list = WebCache.GetTemplateDataList(templatePath, DateTime.Now.AddHours(1.0));
            list.Header.Replace("$Local$", Current.Path);
            list.Header.Replace("$FileId$", FileId.ToString());
            list.Header.Replace("$Result$", Control.Result());
            list.Header.Replace("$VouchCount$", (file == null) ? "0" : file.VouchCount.ToString());
            // "disabled" unless the viewer is logged in, the file exists and topics are enabled on
            // it. An anonymous viewer always gets "disabled", whatever the file's settings.
            list.Header.Replace("$PostDisabled$", (ticket.UserId > 0) ? ((file == null) ? "disabled" : file.Topic ? "" : "disabled") : "disabled");
            // Uses the same three conditions as posting, but checks the file's Vote flag instead
            // of Topic.
            list.Header.Replace("$VoteDisabled$", (ticket.UserId > 0) ? ((file == null) ? "disabled" : file.Vote ? "" : "disabled") : "disabled");
            list.Header.Replace("$CanDownload$", popem != null && popem.PopemDownload ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(list.Header.ToString());
            for (int i = 0; i < set.RowCount; i++)
            {
                StringBuilder builder = new StringBuilder(list.Item.ToString());
                builder.Replace("$Local$", Current.Path);
                builder.Replace("$FileId$", FileId.ToString());
                // The UserId > 0 check stops an anonymous ticket from matching a row whose OwnerId
                // is 0. Separately, the edit permission grants the remove icon on every row.
                if (((ticket.UserId > 0) && (ticket.UserId == set.GetInt(i, "OwnerId"))) || ((popem != null) && popem.PopemEdit))
                {
                    // R[Remove] is filled before the column loop, so a result column named Remove
                    // cannot replace the icon markup.
                    builder.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
                }
                else
                {
                    builder.Replace("R[Remove]", "");
                }
                for (int j = 0; j < set.Tables[0].Columns.Count; j++)
                {
                    builder.Replace("R[" + set.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(set.GetString(i, set.Tables[0].Columns[j].ColumnName)));
                }
                HttpContext.Current.Response.Write(builder.ToString());
            }
            list.Footer.Replace("$Local$", Current.Path);
            // The footer is written after all rows. Its pager links use the query-string parameter
            // PageId.
            list.Footer.Replace("$Pages$", Control.Pages(set.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));
            HttpContext.Current.Response.Write(list.Footer.ToString());
        }

        public static void TopicDetail(int FileId, int TopicId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            DbPopem popem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
            // A null topic blanks every field, but the page is still written with its download
            // visibility applied.
            SHashTable topic = SqlDbFile.GetTopic(TopicId);
            string templatePath = Current.PhysicalPath + @"Template\Document\TopicDetail.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FileId$", FileId.ToString());
            builder.Replace("$Name$", (topic == null) ? "" : HttpUtility.HtmlEncode(topic.GetString("Name")));
            builder.Replace("$Remark$", (topic == null) ? "" : Belsalia.Base.ToHTML(topic.GetString("Remark")));
            builder.Replace("$OwnerName$", (topic == null) ? "" : topic.GetString("OwnerName"));
            // The first-post value is inserted as the stored string, with no date formatting.
            builder.Replace("$First$", (topic == null) ? "" : topic.GetString("First"));
            builder.Replace("$CanDownload$", popem != null && popem.PopemDownload ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(builder.ToString());
        }

        public static void TopicPost(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            DbPopem popem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
            string templatePath = Current.PhysicalPath + @"Template\Document\TopicPost.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FileId$", FileId.ToString());
            builder.Replace("$CanDownload$", popem != null && popem.PopemDownload ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(builder.ToString());
        }
        /// <summary>
        /// The edit form takes its class from the stored file, not from a parameter, so the
        /// attribute editor matches the file's own class.
        /// </summary>
        public static void Edit(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string templatePath = Current.PhysicalPath + @"Template\Document\Edit.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FileId$", FileId.ToString());
            DbFile file = SqlDbFile.Detail(FileId);
            // A missing file leaves the form empty, including the attributes section, and skips
            // the attribute lookup entirely.
            if (file == null)
            {
                builder.Replace("$Name$", "");
                builder.Replace("$Remark$", "");
                builder.Replace("$Attributes$", "");
            }
            else
            {
                builder.Replace("$Name$", HttpUtility.HtmlEncode(file.Name));
                // The remark is HTML-encoded as raw text here, unlike Detail, which runs it
                // through ToHTML.
                builder.Replace("$Remark$", HttpUtility.HtmlEncode(file.Remark));
                builder.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, file.ClassId, "Document", false));
            }
            HttpContext.Current.Response.Write(builder.ToString());
        }

        public static void Popem(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string templatePath = Current.PhysicalPath + @"Template\Document\Popem.htm";
            TemplateRepeater repeater = WebCache.GetTemplateRepeater(templatePath, DateTime.Now.AddHours(1.0));
            repeater.Header.Replace("$Local$", Current.Path);
            // Lists the permission records for this file, one template item per record.
            SDataSet set = SqlDbPopem.List(FileId, 3);
            DbFile file = SqlDbFile.Detail(FileId);
            repeater.Header.Replace("$Name$", (file == null) ? "" : HttpUtility.HtmlEncode(file.Name));
            repeater.Header.Replace("$FileId$", FileId.ToString());
            repeater.Header.Replace("$Result$", Control.Result());
            HttpContext.Current.Response.Write(repeater.Header.ToString());
            for (int i = 0; i < set.RowCount; i++)
            {
                StringBuilder builder = new StringBuilder(repeater.Item.ToString());
                builder.Replace("$Local$", Current.Path);
                // Managers always get "normal". Other viewers get "disabled" for any row whose
                // Lock value is above 0, so a non-manager seeing Lock = 1 gets "disabled". This
                // token is filled before the column loop.
                builder.Replace("R[TdCss]", (ticket.Type == (int)DbOwner.Manager) ? "normal" : ((set.GetInt(i, "Lock") > 0) ? "disabled" : "normal"));
                for (int j = 0; j < set.Tables[0].Columns.Count; j++)
                {
                    builder.Replace("R[" + set.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(set.GetString(i, set.Tables[0].Columns[j].ColumnName)));
                }
                HttpContext.Current.Response.Write(builder.ToString());
            }
            repeater.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(repeater.Footer.ToString());
        }
        public static void PopemAdd(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string templatePath = Current.PhysicalPath + @"Template\Document\PopemAdd.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FileId$", FileId.ToString());
            HttpContext.Current.Response.Write(builder.ToString());
        }

        public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string templatePath = Current.PhysicalPath + @"Template\Document\PopemEdit.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FileId$", FileId.ToString());
            // Looks up the record by the owner id and owner type together, so the same owner id
            // under a different type is a separate record.
            DbPopem popem = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, 3);
            // With no record, the owner ids become "0" and each flag becomes an empty string. With
            // a record, each flag becomes "1" or "0", so the template can tell a missing record
            // from one with its flags cleared.
            if (popem == null)
            {
                builder.Replace("$OwnerId$", "0");
                builder.Replace("$OwnerType$", "0");
                builder.Replace("$OwnerName$", "");
                builder.Replace("$OwnerTypeName$", "");
                builder.Replace("$PopemCreate$", string.Empty);
                builder.Replace("$PopemWrite$", string.Empty);
                builder.Replace("$PopemEdit$", string.Empty);
                builder.Replace("$PopemRead$", string.Empty);
                builder.Replace("$PopemDownload$", string.Empty);
            }
            else
            {
                builder.Replace("$OwnerId$", popem.OwnerId.ToString());
                builder.Replace("$OwnerType$", popem.OwnerType.ToString());
                builder.Replace("$OwnerName$", popem.OwnerName);
                builder.Replace("$OwnerTypeName$", popem.OwnerTypeName);
                builder.Replace("$PopemCreate$", popem.PopemCreate ? "1" : "0");
                builder.Replace("$PopemWrite$", popem.PopemWrite ? "1" : "0");
                builder.Replace("$PopemEdit$", popem.PopemEdit ? "1" : "0");
                builder.Replace("$PopemRead$", popem.PopemRead ? "1" : "0");
                builder.Replace("$PopemDownload$", popem.PopemDownload ? "1" : "0");
            }
            HttpContext.Current.Response.Write(builder.ToString());
        }

        /// <summary>
        /// FilesId is a raw string naming the selected files. It is HTML-encoded before it goes
        /// into the form.
        /// </summary>
        public static void SetAttributes(string FilesId, int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string templatePath = Current.PhysicalPath + @"Template\Document\SetAttributes.htm";
            StringBuilder builder = new StringBuilder(WebCache.GetTemplate(templatePath, DateTime.Now.AddHours(1.0)));
            builder.Replace("$Local$", Current.Path);
            builder.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));
            // Passes 0 as the file id and true as the last argument, unlike Edit, which passes the
            // real file id and false.
            builder.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, "Document", true));
            HttpContext.Current.Response.Write(builder.ToString());
        }
    }
}
