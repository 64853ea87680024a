/*
 * Renders the album screens as HTML by loading a template from the Template\Album folder through
 * WebCache, which is given an expiry one hour ahead. It fills `$Name$` placeholders and
 * `R[Column]` row tokens with StringBuilder.Replace and writes the result straight to the current
 * HTTP response. Single-page methods fill one template in one pass. List methods use a template
 * split into Header, Item (and Alternating in some cases) and Footer, and write the header, then
 * one filled item per data row, then the footer. Every method except Meta reads the user ticket
 * with GetTicket(false), and several use `UserId > 0` to show or enable owner-only controls. Data
 * comes from the SqlDb* classes and Process helpers, and text values are HTML-encoded before
 * insertion.
 */
using System;
using System.Data;
using System.Text;
using System.Web;

using Belsalia;
using Belsalia.Data;
using Belsalia.Component;
using Belsalia.Handler;

namespace Partial
{
	/// <summary>
	/// 片段(相册)
	/// </summary>
    public class Album
	{
		#region public static void Meta(string Title)
		/// <summary>
		/// 设置元属性
		/// </summary>
        public static void Meta(string Title)
		{
            string file = Current.PhysicalPath + "Template\\Album\\Meta.htm";
			string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));
			
			StringBuilder buffer = new StringBuilder(content);
			// When Base.IsNull reports no title, only Setting.Name is used; otherwise the encoded
			// title and " - " are put in front of it. For example, Title "Beach" with a site name
			// of "Files" gives "Beach - Files".
			buffer.Replace("$Title$", (Base.IsNull(Title) ? "" : HttpUtility.HtmlEncode(Title) + " - ") + Setting.Name);
            buffer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(buffer.ToString());
		}
		#endregion

        #region public static void Default(int ClassId)
        /// <summary>
        /// 相册查看
        /// </summary>
        public static void Default(int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // The page size comes from a cookie and is converted by Base.ToInt. Any result that is
            // not positive falls back to 24 when the file list is requested below.
            int pageSize = Base.ToInt(Current.Cookie("_LISTVIEW_ALBUM_PAGESIZE"));
            // The sort order cookie is URL-decoded and then passed unchanged as the order argument
            // of GetFileList.
            string order = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_ALBUM_ORDER"));
            string file = Current.PhysicalPath + "Template\\Album\\Default.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$ClassId$", ClassId.ToString());
            // The date range placeholders are always blanked here, so the template never shows its
            // raw tokens.
            buffer.Replace("$StartDate$", "");
            buffer.Replace("$EndDate$", "");
            // `$Ticket$` becomes the literal text true or false, depending only on whether the
            // ticket carries a positive UserId.
            buffer.Replace("$Ticket$", (ticket.UserId > 0 ? "true" : "false"));
            // For anonymous users, owner-only template elements get an inline `display:none`
            // style. For signed-in users the placeholder becomes empty, so those elements stay
            // visible.
            buffer.Replace("$JustOwner$", (ticket.UserId > 0 ? "" : "style=\"display:none;\""));
            // Requests the first page of "Album" files for this class, using the cookie page size
            // (or 24) and the decoded order. The returned markup is inserted as-is.
            buffer.Replace("$Files$", Process._File.GetFileList(null, null, "Album", ClassId, "", "", 0, 0, 1, pageSize > 0 ? pageSize : 24, order));

            HttpContext.Current.Response.Write(buffer.ToString());

            //记录当前URL
            Current.Session("EasyFRMS_Return", Current.Url);
        }
        #endregion

        #region public static void SelectAttributes(int ClassId)
        /// <summary>
        /// 选择属性
        /// </summary>
        public static void SelectAttributes(int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // Loads the attribute definitions of the class; each row becomes a group heading
            // followed by its selectable items.
            SDataSet dataSet = SqlDbAttribute.List(ClassId);
            string file = Current.PhysicalPath + "Template\\Album\\SelectAttributes.htm";

            // This template has an Alternating part, used here for attribute headings, and an Item
            // part used for the values under each heading.
            TemplateDataList tpl = WebCache.GetTemplateDataList(file, DateTime.Now.AddHours(1));
            tpl.Header.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(tpl.Header.ToString());

		    // For each attribute, the heading row is written first and its values after it, so the
		    // response keeps headings and their values together in order.
		    for (int i = 0; i < dataSet.RowCount; i++)
		    {
			    // Fetches only the first 50 values of this attribute, sorted by Vouch descending
			    // and then by Name ascending. Any values beyond 50 are not listed.
			    SDataSet ds = SqlDbAttribute.GetItems(null, dataSet.GetInt(i, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");

                // The Alternating text is copied into a new builder, so every heading starts from
                // the unfilled template rather than one that already has another row's values.
                StringBuilder buffer = new StringBuilder(tpl.Alternating.ToString());
                buffer.Replace("$Local$", Current.Path);
			    // Every column of the attribute row replaces its matching `R[ColumnName]` token
			    // with the HTML-encoded value. Tokens with no matching column stay in the output.
			    for (int j = 0;j < dataSet.Tables[0].Columns.Count;j++)
			    {
				    buffer.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
			    }
			    HttpContext.Current.Response.Write(buffer.ToString());

			    for (int k = 0;k < ds.RowCount;k++)
			    {
                    // A fresh copy of the Item text is made for each value row for the same reason
                    // as the heading copy: Replace changes the builder it works on.
                    buffer = new StringBuilder(tpl.Item.ToString());
                    buffer.Replace("$Local$", Current.Path);
				    for (int j = 0;j < ds.Tables[0].Columns.Count;j++)
				    {
                        buffer.Replace("R[" + ds.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(ds.GetString(k, ds.Tables[0].Columns[j].ColumnName)));
				    }
				    HttpContext.Current.Response.Write(buffer.ToString());
			    }
		    }

            // The footer is written last and closes the markup opened by the header.
            tpl.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(tpl.Footer.ToString());
		}
        #endregion
        
        #region public static void Detail(int FileId)
        /// <summary>
        /// 明细
        /// </summary>
        public static void Detail(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\Detail.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            // The file record may be null, for example for an unknown id, and the two branches
            // below handle both cases.
            DbFile dbFile = SqlDbFile.Detail(FileId);

            buffer.Replace("$Local$", Current.Path);

            if (dbFile == null)
            {
                // With no file, the id is rendered as 0 and a fixed "no preview" icon is shown in
                // place of a reader link.
                buffer.Replace("$FileId$", "0");
                buffer.Replace("$Preview$", "Template/Image/icon_thumb_nopreview.gif");
            }
            else
            {
                // A read entry is logged at the Middle level with the user id and client address.
                // This happens only when the file exists, so unknown ids are not logged.
                Process.Log.Append(dbFile.Name, "浏览文件（" + dbFile.Name + "）", ticket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
                buffer.Replace("$FileId$", FileId.ToString());
                // The preview URL is built as `Reader.ashx?FP/{FileId}/{Last}.{Extension}`. For
                // example, id 15 with extension "jpg" gives
                // `Main/Handler/Reader.ashx?FP/15/<Last>.jpg`. The URL is HTML-encoded because it
                // is placed inside markup.
                buffer.Replace("$Preview$", HttpUtility.HtmlEncode("Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last.ToString() + "." + dbFile.Extension));
            }

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void Tags(int FileId)
        /// <summary>
        /// 标签
        /// </summary>
        public static void Tags(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            DbFile dbFile = SqlDbFile.Detail(FileId);
            // The tags come back as a key/value table. Each key becomes one rendered item below.
            SHashTable hashtable = Process._File.GetTags(FileId);
            string file = Current.PhysicalPath + "Template\\Album\\Tags.htm";

            TemplateRepeater tpl = WebCache.GetTemplateRepeater(file, DateTime.Now.AddHours(1));
            tpl.Header.Replace("$Local$", Current.Path);
            tpl.Header.Replace("$FileId$", FileId.ToString());
            // Each header field falls back to an empty string when the file record is null, so the
            // header still renders for a missing file.
            tpl.Header.Replace("$Name$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Name));
            tpl.Header.Replace("$Remark$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Remark));
            tpl.Header.Replace("$OwnerId$", dbFile == null ? "" : dbFile.OwnerId.ToString());
            tpl.Header.Replace("$OwnerName$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.OwnerName));
            // The type and extension are combined before encoding. For example, type "Image" and
            // extension "png" give "Image(png)".
            tpl.Header.Replace("$Extension$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Type + "(" + dbFile.Extension + ")"));
            // Base.ToSize turns the byte length into a display size rather than a raw number.
            tpl.Header.Replace("$LengthName$", dbFile == null ? "" : Base.ToSize(dbFile.Length));
            tpl.Header.Replace("$First$", dbFile == null ? "" : dbFile.First.ToString());
            tpl.Header.Replace("$Last$", dbFile == null ? "" : dbFile.Last.ToString());
            HttpContext.Current.Response.Write(tpl.Header.ToString());

            //标签
            foreach (string key in hashtable.Keys)
            {
                // One item is written per tag key. Both the name and the value are HTML-encoded
                // and replace the fixed `R[Name]` and `R[Value]` tokens.
                StringBuilder buffer = new StringBuilder(tpl.Item.ToString());
                buffer.Replace("$Local$", Current.Path);
                buffer.Replace("R[Name]", HttpUtility.HtmlEncode(key));
                buffer.Replace("R[Value]", HttpUtility.HtmlEncode(hashtable.GetString(key)));
                HttpContext.Current.Response.Write(buffer.ToString());
            }

            tpl.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(tpl.Footer.ToString());
        }
        #endregion

        #region public static void Logs(int FileId)
        /// <summary>
        /// 日志
        /// </summary>
        public static void Logs(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // Lists the first page of at most 12 log entries recorded for this file under the File
            // log category.
            SDataSet dataSet = SqlDbLog.List(0, null, FileId, (int)DbLogMaster.File, 0, null, null, 0, 1, 12);
            string file = Current.PhysicalPath + "Template\\Album\\Logs.htm";

            TemplateRepeater tpl = WebCache.GetTemplateRepeater(file, DateTime.Now.AddHours(1));
            tpl.Header.Replace("$Local$", Current.Path);
            tpl.Header.Replace("$FileId$", FileId.ToString());
            HttpContext.Current.Response.Write(tpl.Header.ToString());

            // Each log row fills the Item template by replacing every `R[ColumnName]` token with
            // that column's encoded value.
            for (int i = 0; i < dataSet.RowCount; i++)
            {
                StringBuilder buffer = new StringBuilder(tpl.Item.ToString());
                buffer.Replace("$Local$", Current.Path);
                for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
                {
                    buffer.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
                }
                HttpContext.Current.Response.Write(buffer.ToString());
            }

            tpl.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(tpl.Footer.ToString());
        }
        #endregion

        #region public static void Topics(int FileId, int PageId, int PageSize)
        /// <summary>
        /// 讨论列表
        /// </summary>
        public static void Topics(int FileId, int PageId, int PageSize)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // Reads the current user's permission record for this file as an Album object. It may
            // be null, and it is used only to decide whether remove icons are shown.
            DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, (int)ObjectType.Album);
            // Fetches the requested page of discussion topics. PageId and PageSize are passed
            // through as given, and later also drive the pager.
            SDataSet dataSet = SqlDbFile.GetTopics(FileId, PageId, PageSize);
            string file = Current.PhysicalPath + "Template\\Album\\Topics.htm";

            TemplateDataList tpl = WebCache.GetTemplateDataList(file, DateTime.Now.AddHours(1));
            tpl.Header.Replace("$Local$", Current.Path);
            tpl.Header.Replace("$FileId$", FileId.ToString());
            // Control.Result supplies the result markup inserted into the header.
            tpl.Header.Replace("$Result$", Control.Result());

            DbFile dbFile = SqlDbFile.Detail(FileId);
            // The vouch count falls back to "0" when the file record is missing.
            tpl.Header.Replace("$VouchCount$", dbFile == null ? "0" : dbFile.VouchCount.ToString());
            
            // Posting is enabled only when all three conditions hold: the user is signed in, the
            // file exists, and its Topic flag is set. In every other case the button gets the
            // disabled attribute. For example, an anonymous user gets "disabled" even if Topic is
            // true.
            tpl.Header.Replace("$PostDisabled$", ticket.UserId > 0 ? (dbFile == null ? "disabled" : dbFile.Topic ? "" : "disabled") : "disabled");
            // Voting follows the same three-way rule as posting, but checks the file's Vote flag
            // instead.
            tpl.Header.Replace("$VoteDisabled$", ticket.UserId > 0 ? (dbFile == null ? "disabled" : dbFile.Vote ? "" : "disabled") : "disabled");
            HttpContext.Current.Response.Write(tpl.Header.ToString());

            for (int i = 0; i < dataSet.RowCount; i++)
			{
				StringBuilder buffer = new StringBuilder(tpl.Item.ToString());
				buffer.Replace("$Local$", Current.Path);
                buffer.Replace("$FileId$", FileId.ToString());

                // The remove icon appears when a signed-in user owns the topic row, or when the
                // user's permission record grants PopemEdit. The `UserId > 0` check stops an
                // anonymous id from matching an OwnerId.
                if ((ticket.UserId > 0 && ticket.UserId == dataSet.GetInt(i, "OwnerId")) || (dbPopem != null && dbPopem.PopemEdit))
                {
                    // `R[Remove]` is replaced before the column loop, so a data column that
                    // happens to be named Remove cannot override the icon.
                    buffer.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
                }
                else
                {
                    buffer.Replace("R[Remove]", "");
                }

				for (int j = 0;j < dataSet.Tables[0].Columns.Count;j++)
				{
					buffer.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
				}
				HttpContext.Current.Response.Write(buffer.ToString());
			}

            tpl.Footer.Replace("$Local$", Current.Path);
			// The pager is built from the page count that dataSet.GetPages derives for this PageId
			// and PageSize. It is rendered as links that use the "PageId" parameter.
			tpl.Footer.Replace("$Pages$", Control.Pages(dataSet.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));
			HttpContext.Current.Response.Write(tpl.Footer.ToString());
        }
        #endregion

        #region public static void TopicDetail(int FileId, int TopicId)
        /// <summary>
        /// 讨论明细
        /// </summary>
        public static void TopicDetail(int FileId, int TopicId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            // The topic may not be found. Each field below then falls back to an empty string.
            SHashTable hashtable = SqlDbFile.GetTopic(TopicId);
            string file = Current.PhysicalPath + "Template\\Album\\TopicDetail.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$FileId$", FileId.ToString());
            buffer.Replace("$Name$", hashtable == null ? "" : HttpUtility.HtmlEncode(hashtable.GetString("Name")));
            // Remark goes through Base.ToHTML instead of HtmlEncode, so its text is converted for
            // display as HTML rather than shown as plain encoded text.
            buffer.Replace("$Remark$", hashtable == null ? "" : Base.ToHTML(hashtable.GetString("Remark")));
            buffer.Replace("$OwnerName$", hashtable == null ? "" : HttpUtility.HtmlEncode(hashtable.GetString("OwnerName")));
            // The creation value is inserted as the table returns it, without encoding.
            buffer.Replace("$First$", hashtable == null ? "" : hashtable.GetString("First"));
            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void TopicPost(int FileId)
        /// <summary>
        /// 发表讨论
        /// </summary>
        public static void TopicPost(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\TopicPost.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            // Only the site path and the file id are filled. The posting form itself is static
            // template text.
            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$FileId$", FileId.ToString());

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void Edit(int FileId)
        /// <summary>
        /// 编辑主页
        /// </summary>
        public static void Edit(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\Edit.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$FileId$", FileId.ToString());

            // The file is loaded after the shared placeholders are set, so those placeholders are
            // filled even when the record is missing.
            DbFile dbFile = SqlDbFile.Detail(FileId);

            if (dbFile == null)
            {
                // With no file, the name, remark and attribute editor are all left empty.
                buffer.Replace("$Name$", "");
                buffer.Replace("$Remark$", "");
                buffer.Replace("$Attributes$", "");
            }
            else
            {
                buffer.Replace("$Name$", HttpUtility.HtmlEncode(dbFile.Name));
                buffer.Replace("$Remark$", HttpUtility.HtmlEncode(dbFile.Remark));
                // Builds editable attribute fields for this file within its own class. The final
                // false differs from the true that SetAttributes passes for bulk editing.
                buffer.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, dbFile.ClassId, "Album", false));
            }

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void Popem(int FileId)
        /// <summary>
        /// 授权列表
        /// </summary>
        public static void Popem(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\Popem.htm";

            TemplateRepeater tpl = WebCache.GetTemplateRepeater(file, DateTime.Now.AddHours(1));
            tpl.Header.Replace("$Local$", Current.Path);

            // Loads every permission entry granted on this file as an Album object. Each entry
            // becomes one row.
            SDataSet dataSet = SqlDbPopem.List(FileId, (int)ObjectType.Album);
            DbFile dbFile = SqlDbFile.Detail(FileId);
            tpl.Header.Replace("$Name$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Name));
            tpl.Header.Replace("$FileId$", FileId.ToString());
            tpl.Header.Replace("$Result$", Control.Result());
            HttpContext.Current.Response.Write(tpl.Header.ToString());

			for (int i = 0; i < dataSet.RowCount; i++)
			{
                StringBuilder buffer = new StringBuilder(tpl.Item.ToString());
				buffer.Replace("$Local$", Current.Path);
                // Managers always see a row as "normal". Other users see a locked row (Lock
                // greater than 0) styled as "disabled".
                buffer.Replace("R[TdCss]", ticket.Type == (int)DbOwner.Manager ? "normal" : dataSet.GetInt(i, "Lock") > 0 ? "disabled" : "normal");
				for (int j = 0;j < dataSet.Tables[0].Columns.Count;j++)
				{
					buffer.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
				}
				HttpContext.Current.Response.Write(buffer.ToString());
			}

            tpl.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(tpl.Footer.ToString());
        }
        #endregion

        #region public static void PopemAdd(int FileId)
        /// <summary>
        /// 添加授权
        /// </summary>
        public static void PopemAdd(int FileId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\PopemAdd.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$FileId$", FileId.ToString());

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
        /// <summary>
        /// 编辑授权
        /// </summary>
        public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\PopemEdit.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            buffer.Replace("$FileId$", FileId.ToString());

            // Looks up the single permission entry identified by owner id, owner type and file.
            DbPopem dbPopem = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, (int)ObjectType.Album);

            if (dbPopem == null)
            {
                // With no entry, the ids become "0" and the names and all five permission flags
                // become empty strings.
                buffer.Replace("$OwnerId$", "0");
                buffer.Replace("$OwnerType$", "0");
                buffer.Replace("$OwnerName$", "");
                buffer.Replace("$OwnerTypeName$", "");
                buffer.Replace("$PopemCreate$", string.Empty);
                buffer.Replace("$PopemWrite$", string.Empty);
                buffer.Replace("$PopemEdit$", string.Empty);
                buffer.Replace("$PopemRead$", string.Empty);
                buffer.Replace("$PopemDownload$", string.Empty);
            }
            else
            {
                buffer.Replace("$OwnerId$", dbPopem.OwnerId.ToString());
                buffer.Replace("$OwnerType$", dbPopem.OwnerType.ToString());
                buffer.Replace("$OwnerName$", HttpUtility.HtmlEncode(dbPopem.OwnerName));
                buffer.Replace("$OwnerTypeName$", HttpUtility.HtmlEncode(dbPopem.OwnerTypeName));
                // Each permission flag is rendered as "1" or "0" so the template can mark the
                // matching checkbox.
                buffer.Replace("$PopemCreate$", dbPopem.PopemCreate ? "1" : "0");
                buffer.Replace("$PopemWrite$", dbPopem.PopemWrite ? "1" : "0");
                buffer.Replace("$PopemEdit$", dbPopem.PopemEdit ? "1" : "0");
                buffer.Replace("$PopemRead$", dbPopem.PopemRead ? "1" : "0");
                buffer.Replace("$PopemDownload$", dbPopem.PopemDownload ? "1" : "0");
            }

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion

        #region public static void SetAttributes(string FilesId, int ClassId)
        /// <summary>
        /// 设置属性
        /// </summary>
        public static void SetAttributes(string FilesId, int ClassId)
        {
            DbTicket ticket = Process.User.GetTicket(false);
            string file = Current.PhysicalPath + "Template\\Album\\SetAttributes.htm";
            string content = WebCache.GetTemplate(file, DateTime.Now.AddHours(1));

            StringBuilder buffer = new StringBuilder(content);
            buffer.Replace("$Local$", Current.Path);
            // FilesId is passed through as the caller's raw string, HTML-encoded only to keep the
            // markup intact.
            buffer.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));
            // A file id of 0 together with true asks for blank attribute fields for the whole
            // class, to be applied to all the listed files.
            buffer.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, "Album", true));

            HttpContext.Current.Response.Write(buffer.ToString());
        }
        #endregion
	}
}
