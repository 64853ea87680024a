/*
 * Renders the video section's HTML fragments from template files and writes them straight into the
 * current HTTP response. Each method loads a template through WebCache, with an expiry one hour
 * from the call, then swaps $Name$ tokens for page values and R[Column] tokens for HTML-encoded
 * row values. Repeater and DataList templates are written in a fixed order: the header, then one
 * filled copy of the item section per data row, then the footer. The class keeps no state of its
 * own. User, permission and path data come from the request context and the data-layer calls, and
 * only Default writes to session.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Handler;
using Process;

namespace Partial
{
	/// <summary>
	/// Holds static renderers only. Every method ends by writing to HttpContext.Current.Response,
	/// so it can be called only while a request is being handled.
	/// </summary>
	public class Video
	{
		/// <summary>
		/// Builds the page title. A non-empty Title becomes "Title - SiteName", and an empty or
		/// null one leaves just the site name. The whole string is HTML-encoded, so Title "A&amp;B"
		/// with site "Library" becomes "A&amp;amp;B - Library".
		/// </summary>
		public static void Meta(string Title)
		{
			string templateFile = Current.PhysicalPath + "Template\\Video\\Meta.htm";
			// The expiry is worked out again on each call, so every cache read gets an absolute
			// time one hour after that request.
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Title$", HttpUtility.HtmlEncode((Base.IsNull(Title) ? "" : Title + " - ") + Setting.Name));
			output.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Renders the paged file list for one class. Page size and sort order come from cookies
		/// set by the list view.
		/// </summary>
		public static void Default(int ClassId)
		{
			DbTicket ticket = User.GetTicket(false);
			// A value of zero or less here falls back to 24 items per page in the GetFileList call
			// below.
			int PageSize = Base.ToInt(Current.Cookie("_LISTVIEW_VIDEO_PAGESIZE"));
			// The cookie value is URL-decoded and passed to GetFileList unchanged as the ordering.
			string OrderBy = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_VIDEO_ORDER"));
			string templateFile = Current.PhysicalPath + "Template\\Video\\Default.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$ClassId$", ClassId.ToString());
			output.Replace("$StartDate$", "");
			output.Replace("$EndDate$", "");
			// Anonymous visitors, with UserId 0 or less, get "false" here, and owner-only elements
			// are hidden by the inline style on the next line.
			output.Replace("$Ticket$", ticket.UserId > 0 ? "true" : "false");
			output.Replace("$JustOwner$", ticket.UserId > 0 ? "" : "style=\"display:none;\"");
			// Always asks for page 1. The size argument is the cookie value when it is positive
			// and 24 otherwise.
			output.Replace("$Files$", _File.GetFileList(null, null, "Video", ClassId, "", "", 0, 0, 1, PageSize > 0 ? PageSize : 24, OrderBy));
			HttpContext.Current.Response.Write(output.ToString());
			// Stores the current URL under a session key. This happens only after the list has
			// been written.
			Current.Session("EasyFRMS_Return", Current.Url);
		}

		/// <summary>
		/// For each attribute of the class, writes a heading block followed by up to 50 of that
		/// attribute's items.
		/// </summary>
		public static void SelectAttributes(int ClassId)
		{
			DbTicket ticket = User.GetTicket(false);
			SDataSet dataSet = SqlDbAttribute.List(ClassId);
			string templateFile = Current.PhysicalPath + "Template\\Video\\SelectAttributes.htm";
			TemplateDataList template = WebCache.GetTemplateDataList(templateFile, DateTime.Now.AddHours(1));
			template.Header.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(template.Header.ToString());
			for (int I = 0; I < dataSet.RowCount; I++)
			{
				// Runs one query per attribute row, always fetching page 1 with 50 items, ordered
				// by Vouch descending and then Name ascending.
				SDataSet list = SqlDbAttribute.GetItems(null, dataSet.GetInt(I, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");
				// The template's Alternating section is used as the per-attribute heading, written
				// before that attribute's items.
				StringBuilder header = new StringBuilder(template.Alternating.ToString());
				header.Replace("$Local$", Current.Path);
				for (int J = 0; J < dataSet.Tables[0].Columns.Count; J++)
				{
					// Fills every column of the attribute row. For example, a Name column holding
					// "A&B" replaces "R[Name]" with "A&amp;B". Tokens that match no column are
					// left in the output as they are.
					header.Replace("R[" + dataSet.Tables[0].Columns[J].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(I, dataSet.Tables[0].Columns[J].ColumnName)));
				}
				HttpContext.Current.Response.Write(header.ToString());
				for (int K = 0; K < list.RowCount; K++)
				{
					StringBuilder item = new StringBuilder(template.Item.ToString());
					item.Replace("$Local$", Current.Path);
					for (int J = 0; J < list.Tables[0].Columns.Count; J++)
					{
						item.Replace("R[" + list.Tables[0].Columns[J].ColumnName + "]", HttpUtility.HtmlEncode(list.GetString(K, list.Tables[0].Columns[J].ColumnName)));
					}
					HttpContext.Current.Response.Write(item.ToString());
				}
			}
			template.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(template.Footer.ToString());
		}

		/// <summary>
		/// Renders the detail page for one file: its header fields, then one item per tag, then the
		/// footer.
		/// </summary>
		public static void Detail(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			// Looks up the current user's permission entry for this file with type 3. A null
			// result hides the download controls.
			DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			SHashTable tags = _File.GetTags(FileId);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Detail.htm";
			TemplateRepeater template = WebCache.GetTemplateRepeater(templateFile, DateTime.Now.AddHours(1));
			// A read is logged only when the file exists, so requests for missing ids leave no log
			// entry.
			if (dbFile != null) Log.Append(dbFile.Name, "浏览文件（" + dbFile.Name + "）", ticket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
			template.Header.Replace("$Local$", Current.Path);
			template.Header.Replace("$FileId$", FileId.ToString());
			template.Header.Replace("$Name$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Name));
			template.Header.Replace("$Remark$", dbFile == null ? "" : Base.ToHTML(dbFile.Remark));
			template.Header.Replace("$OwnerId$", dbFile == null ? "" : dbFile.OwnerId.ToString());
			template.Header.Replace("$OwnerName$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.OwnerName));
			template.Header.Replace("$Extension$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Type + "(" + dbFile.Extension + ")"));
			template.Header.Replace("$LengthName$", dbFile == null ? "" : Base.ToSize(dbFile.Length));
			// Picks the thumbnail image. A missing file gets a fixed generic icon. A file with no
			// Thumb gets an icon named after its extension, so "mp4" maps to
			// "Template/Image/ExtensionBig/mp4.gif".
			template.Header.Replace("$ThumbUrl$", dbFile == null ? "Template/Image/ExtensionBig/unkonwn.gif" : HttpUtility.HtmlEncode(Base.IsNull(dbFile.Thumb) ? "Template/Image/ExtensionBig/" + dbFile.Extension + ".gif" : dbFile.Thumb));
			template.Header.Replace("$First$", dbFile == null ? "" : dbFile.First.ToString());
			template.Header.Replace("$Last$", dbFile == null ? "" : dbFile.Last.ToString());
			// Download controls stay visible only when a permission entry exists and its
			// PopemDownload flag is set. Otherwise an inline style hides them.
			template.Header.Replace("$CanDownload$", dbPopem != null && dbPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(template.Header.ToString());
			// Tags are written in the key order that SHashTable enumerates. The key and value are
			// each HTML-encoded into R[Name] and R[Value].
			foreach (string key in tags.Keys)
			{
				StringBuilder item = new StringBuilder(template.Item.ToString());
				item.Replace("$Local$", Current.Path);
				item.Replace("R[Name]", HttpUtility.HtmlEncode(key));
				item.Replace("R[Value]", HttpUtility.HtmlEncode(tags.GetString(key)));
				HttpContext.Current.Response.Write(item.ToString());
			}
			template.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(template.Footer.ToString());
		}

		/// <summary>
		/// Builds an embedded player for the file. Every player variant streams through the
		/// Reader.ashx handler with a URL of the form "?FP/{FileId}/{Last}.{extension}".
		/// </summary>
		public static void Preview(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Preview.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			output.Replace("$Local$", Current.Path);
			if (dbFile == null)
			{
				// A missing file yields FileId "0" and an empty preview rather than an error.
				output.Replace("$FileId$", "0");
				output.Replace("$Preview$", "");
			}
			else
			{
				// An upper-cased copy of the extension is used only to choose the player, so "flv"
				// and "FLV" match the same branch. The encoded original is what goes into the URL.
				string Extension = Base.ToString(dbFile.Extension).ToUpper();
				string fileExtension = HttpUtility.HtmlEncode(dbFile.Extension);
				StringBuilder player = new StringBuilder();
				// RealMedia extensions get the realmedia type, FLV is wrapped in the Flash player
				// via FlashVars, and SWF is embedded directly. Anything else, such as "mp4", falls
				// through to the video/x-ms-wmv type.
				if (Extension == "RA" || Extension == "RM" || Extension == "RAM" || Extension == "RMVB")
					player.Append("<embed width=\"100%\" height=\"360\" loop=\"false\" autostart=\"true\" src=\"" + Current.Path + "Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last + "." + fileExtension + "\" quality=\"high\" type=\"application/vnd.rn-realmedia\" menu=\"true\"></embed>");
				else if (Extension == "FLV")
					player.Append("<embed width=\"100%\" height=\"360\" src=\"" + Current.Path + "Attach/FlvPlayer/vcastr.swf\" wmode=\"opaque\" FlashVars=\"vcastr_file=" + Current.Path + "Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last + "." + fileExtension + "&vcastr_title=" + HttpUtility.HtmlEncode(dbFile.Name) + "&IsContinue=0\" menu=\"false\" quality=\"high\" type=\"application/x-shockwave-flash\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"></embed>");
				else if (Extension == "SWF")
					player.Append("<embed width=\"100%\" height=\"360\" loop=\"false\" autostart=\"true\" src=\"" + Current.Path + "Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last + "." + fileExtension + "\" quality=\"high\" type=\"application/x-shockwave-flash\" menu=\"true\"></embed>");
				else
					player.Append("<embed width=\"100%\" height=\"360\" loop=\"false\" autostart=\"true\" src=\"" + Current.Path + "Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last + "." + fileExtension + "\" quality=\"high\" type=\"video/x-ms-wmv\" menu=\"true\"></embed>");
				output.Replace("$FileId$", FileId.ToString());
				output.Replace("$Preview$", player.ToString());
			}
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Lists the first page of 12 file-category log rows for this file. Every column of each
		/// row is encoded into that row's R[Column] tokens.
		/// </summary>
		public static void Logs(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
			// Page 1 with size 12 is fixed, so the log view shows no pager.
			SDataSet dataSet = SqlDbLog.List(0, null, FileId, (int)DbLogMaster.File, 0, null, null, 0, 1, 12);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Logs.htm";
			TemplateRepeater template = WebCache.GetTemplateRepeater(templateFile, DateTime.Now.AddHours(1));
			template.Header.Replace("$Local$", Current.Path);
			template.Header.Replace("$FileId$", FileId.ToString());
			template.Header.Replace("$CanDownload$", dbPopem != null && dbPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(template.Header.ToString());
			for (int I = 0; I < dataSet.RowCount; I++)
			{
				StringBuilder item = new StringBuilder(template.Item.ToString());
				item.Replace("$Local$", Current.Path);
				for (int J = 0; J < dataSet.Tables[0].Columns.Count; J++)
				{
					item.Replace("R[" + dataSet.Tables[0].Columns[J].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(I, dataSet.Tables[0].Columns[J].ColumnName)));
				}
				HttpContext.Current.Response.Write(item.ToString());
			}
			template.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(template.Footer.ToString());
		}

		/// <summary>
		/// Renders one page of discussion topics for the file, plus a pager in the footer built
		/// from the same result set.
		/// </summary>
		public static void Topics(int FileId, int PageId, int PageSize)
		{
			DbTicket ticket = User.GetTicket(false);
			DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
			SDataSet dataSet = SqlDbFile.GetTopics(FileId, PageId, PageSize);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Topics.htm";
			TemplateDataList template = WebCache.GetTemplateDataList(templateFile, DateTime.Now.AddHours(1));
			template.Header.Replace("$Local$", Current.Path);
			template.Header.Replace("$FileId$", FileId.ToString());
			template.Header.Replace("$Result$", Control.Result());
			template.Header.Replace("$VouchCount$", dbFile == null ? "0" : dbFile.VouchCount.ToString());
			// Posting is enabled only for a signed-in user on an existing file whose Topic flag is
			// set. UserId 5 on a file with Topic false still gets "disabled".
			template.Header.Replace("$PostDisabled$", ticket.UserId > 0 ? (dbFile == null ? "disabled" : dbFile.Topic ? "" : "disabled") : "disabled");
			// Voting follows the same rule, using the file's Vote flag instead.
			template.Header.Replace("$VoteDisabled$", ticket.UserId > 0 ? (dbFile == null ? "disabled" : dbFile.Vote ? "" : "disabled") : "disabled");
			template.Header.Replace("$CanDownload$", dbPopem != null && dbPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(template.Header.ToString());
			for (int I = 0; I < dataSet.RowCount; I++)
			{
				StringBuilder item = new StringBuilder(template.Item.ToString());
				item.Replace("$Local$", Current.Path);
				item.Replace("$FileId$", FileId.ToString());
				// Because && binds tighter than ||, this reads as "signed in and the row's owner"
				// or "has edit permission". Either case shows the remove icon.
				if (ticket.UserId > 0 && ticket.UserId == dataSet.GetInt(I, "OwnerId") || (dbPopem != null && dbPopem.PopemEdit))
				{
					// R[Remove] is filled before the column loop, so a result column named Remove
					// would find no token left to replace.
					item.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
				}
				else
				{
					item.Replace("R[Remove]", "");
				}
				for (int J = 0; J < dataSet.Tables[0].Columns.Count; J++)
				{
					item.Replace("R[" + dataSet.Tables[0].Columns[J].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(I, dataSet.Tables[0].Columns[J].ColumnName)));
				}
				HttpContext.Current.Response.Write(item.ToString());
			}
			template.Footer.Replace("$Local$", Current.Path);
			// GetPages turns the result set, PageId and PageSize into the page count for
			// Control.Pages, which renders pager links using the "PageId" parameter.
			template.Footer.Replace("$Pages$", Control.Pages(dataSet.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));
			HttpContext.Current.Response.Write(template.Footer.ToString());
		}

		/// <summary>
		/// Shows one topic, found by TopicId alone. FileId is used only for the permission lookup
		/// and the $FileId$ token.
		/// </summary>
		public static void TopicDetail(int FileId, int TopicId)
		{
			DbTicket ticket = User.GetTicket(false);
			DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
			SHashTable hashTable = SqlDbFile.GetTopic(TopicId);
			string templateFile = Current.PhysicalPath + "Template\\Video\\TopicDetail.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FileId$", FileId.ToString());
			// A null lookup result blanks every topic field instead of failing.
			output.Replace("$Name$", hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("Name")));
			output.Replace("$Remark$", hashTable == null ? "" : Base.ToHTML(hashTable.GetString("Remark")));
			output.Replace("$OwnerName$", hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("OwnerName")));
			output.Replace("$First$", hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("First")));
			output.Replace("$CanDownload$", dbPopem != null && dbPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Renders the empty topic-post form for the file. The only conditional value is the
		/// download visibility.
		/// </summary>
		public static void TopicPost(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			DbPopem dbPopem = SqlDbPopem.Exists(ticket.UserId, FileId, 3);
			string templateFile = Current.PhysicalPath + "Template\\Video\\TopicPost.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FileId$", FileId.ToString());
			output.Replace("$CanDownload$", dbPopem != null && dbPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Renders the file edit form with the current name, remark and class attribute editors.
		/// </summary>
		public static void Edit(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Edit.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FileId$", FileId.ToString());
			DbFile dbFile = SqlDbFile.Detail(FileId);
			if (dbFile == null)
			{
				output.Replace("$Name$", "");
				output.Replace("$Remark$", "");
				output.Replace("$Attributes$", "");
			}
			else
			{
				output.Replace("$Name$", HttpUtility.HtmlEncode(dbFile.Name));
				// Remark is HTML-encoded here for use inside a form field, while Detail passes it
				// through Base.ToHTML for display.
				output.Replace("$Remark$", HttpUtility.HtmlEncode(dbFile.Remark));
				// The attribute editor is built for this specific file and its class.
				// SetAttributes uses file id 0 with the last flag set to true.
				output.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, dbFile.ClassId, "Video", false));
			}
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Lists every permission entry of type 3 for the file, one item per entry.
		/// </summary>
		public static void Popem(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\Popem.htm";
			TemplateRepeater template = WebCache.GetTemplateRepeater(templateFile, DateTime.Now.AddHours(1));
			template.Header.Replace("$Local$", Current.Path);
			SDataSet dataSet = SqlDbPopem.List(FileId, 3);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			template.Header.Replace("$Name$", dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Name));
			template.Header.Replace("$FileId$", FileId.ToString());
			template.Header.Replace("$Result$", Control.Result());
			HttpContext.Current.Response.Write(template.Header.ToString());
			for (int I = 0; I < dataSet.RowCount; I++)
			{
				StringBuilder item = new StringBuilder(template.Item.ToString());
				item.Replace("$Local$", Current.Path);
				// Managers see every row as "normal". Other users see rows with Lock above zero as
				// "disabled", so Lock 1 viewed by a non-manager gets "disabled".
				item.Replace("R[TdCss]", ticket.Type == (int)DbOwner.Manager ? "normal" : (dataSet.GetInt(I, "Lock") > 0 ? "disabled" : "normal"));
				for (int J = 0; J < dataSet.Tables[0].Columns.Count; J++)
				{
					item.Replace("R[" + dataSet.Tables[0].Columns[J].ColumnName + "]", HttpUtility.HtmlEncode(dataSet.GetString(I, dataSet.Tables[0].Columns[J].ColumnName)));
				}
				HttpContext.Current.Response.Write(item.ToString());
			}
			template.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(template.Footer.ToString());
		}

		public static void PopemAdd(int FileId)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\PopemAdd.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FileId$", FileId.ToString());
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Fills the permission edit form for one owner identified by OwnerId and OwnerType.
		/// </summary>
		public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\PopemEdit.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FileId$", FileId.ToString());
			DbPopem dbPopem = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, 3);
			// When no entry exists, the ids become "0" and the flag tokens become empty strings
			// rather than "0". The template therefore sees "1", "0" or "" for each flag.
			if (dbPopem == null)
			{
				output.Replace("$OwnerId$", "0");
				output.Replace("$OwnerType$", "0");
				output.Replace("$OwnerName$", "");
				output.Replace("$OwnerTypeName$", "");
				output.Replace("$PopemCreate$", String.Empty);
				output.Replace("$PopemWrite$", String.Empty);
				output.Replace("$PopemEdit$", String.Empty);
				output.Replace("$PopemRead$", String.Empty);
				output.Replace("$PopemDownload$", String.Empty);
			}
			else
			{
				output.Replace("$OwnerId$", dbPopem.OwnerId.ToString());
				output.Replace("$OwnerType$", dbPopem.OwnerType.ToString());
				output.Replace("$OwnerName$", HttpUtility.HtmlEncode(dbPopem.OwnerName));
				output.Replace("$OwnerTypeName$", HttpUtility.HtmlEncode(dbPopem.OwnerTypeName));
				output.Replace("$PopemCreate$", dbPopem.PopemCreate ? "1" : "0");
				output.Replace("$PopemWrite$", dbPopem.PopemWrite ? "1" : "0");
				output.Replace("$PopemEdit$", dbPopem.PopemEdit ? "1" : "0");
				output.Replace("$PopemRead$", dbPopem.PopemRead ? "1" : "0");
				output.Replace("$PopemDownload$", dbPopem.PopemDownload ? "1" : "0");
			}
			HttpContext.Current.Response.Write(output.ToString());
		}

		/// <summary>
		/// Renders the bulk attribute form for a set of files. FilesId is passed through as an
		/// encoded string and never parsed here.
		/// </summary>
		public static void SetAttributes(string FilesId, int ClassId)
		{
			DbTicket ticket = User.GetTicket(false);
			string templateFile = Current.PhysicalPath + "Template\\Video\\SetAttributes.htm";
			string templateText = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
			StringBuilder output = new StringBuilder(templateText);
			output.Replace("$Local$", Current.Path);
			output.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));
			// Passes file id 0 with the last flag true, so the attribute editor is built for the
			// class alone rather than for any one file.
			output.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, "Video", true));
			HttpContext.Current.Response.Write(output.ToString());
		}
	}
}
