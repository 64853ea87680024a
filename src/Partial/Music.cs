/*
 * Renders the HTML fragments for the music pages of the site. Every public static method builds a
 * path under Template\Music in the application's physical folder and loads that template through
 * WebCache, passing a time one hour from now. It fills $Name$ placeholders by string replacement
 * and writes the result straight to the current HTTP response. List pages use a template split
 * into header, item and footer parts: the header is written once, then one item per data row with
 * R[Column] tokens swapped for HTML-encoded column values, then the footer. The class holds no
 * fields; every value comes from the request context, cookies, session and database calls.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Web;

using Belsalia;
using Belsalia.Data;
using Belsalia.Handler;

namespace Partial
{
	public class Music
	{	//模块头部
		/// <summary>
		/// Writes the page head for a music page; a title of "Songs" yields "Songs - " followed by
		/// the site name, and an empty title yields the site name alone.
		/// </summary>
		public static void Meta( string Title )
		{
			string pTemplate = Current.PhysicalPath + "Template\\Music\\Meta.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			// Only the caller's title is HTML-encoded here; the site name from Setting is inserted
			// as it is.
			lBuilder.Replace("$Title$", (Base.IsNull(Title) ? "" : HttpUtility.HtmlEncode(Title) + " - ") + Belsalia.Component.Setting.Name);
			lBuilder.Replace("$Local$", Current.Path);
			
			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//专辑首页
		public static void Default( int ClassId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			// The page size comes from a cookie; a value of zero or less falls back to 24 further
			// down.
			int lPageSize = Base.ToInt(Current.Cookie("_LISTVIEW_ALBUM_PAGESIZE"));
			// The sort order comes from a URL-decoded cookie and is passed on as the last argument
			// of GetFileList.
			string lOrderBy = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_ALBUM_ORDER"));

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Default.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$",			Current.Path);
			lBuilder.Replace("$ClassId$",		ClassId.ToString());
			lBuilder.Replace("$StartDate$",		"");
			lBuilder.Replace("$EndDate$",		"");
			// Emits the literal text true or false for the template's script; a ticket with UserId
			// greater than 0 counts as signed in.
			lBuilder.Replace("$Ticket$",		lTicket.UserId > 0 ? "true" : "false");
			// Anonymous visitors get an inline display:none style, so template elements carrying
			// $JustOwner$ are hidden for them.
			lBuilder.Replace("$JustOwner$",		lTicket.UserId > 0 ? "" : "style=\"display:none;\"");
			// Always lists page 1 of this class's music files; for example, a page-size cookie of
			// 50 gives 50 rows, and a missing or non-positive one gives 24.
			lBuilder.Replace("$Files$",			Process._File.GetFileList(null, null,"Music", ClassId, "", "", 0, 0, 1, (lPageSize > 0 ? lPageSize : 24), lOrderBy	));

			HttpContext.Current.Response.Write(lBuilder.ToString());

			// Runs after the page is written and stores the current URL in session as the return
			// target.
			Current.Session("EasyFRMS_Return", Current.Url);
		}

		//选择属性
		public static void SelectAttributes( int ClassId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			// Loads the attribute definitions of the class; each row becomes one group in the
			// output.
			SDataSet lAttributes = Belsalia.Component.SqlDbAttribute.List(ClassId);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\SelectAttributes.htm";

			// The data-list template supplies four parts; here Alternating renders each attribute
			// heading and Item renders each of its values.
			TemplateDataList lTemplate = WebCache.GetTemplateDataList(pTemplate, DateTime.Now.AddHours(1));

			lTemplate.Header.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(lTemplate.Header.ToString());

			for (int lAttributeRow = 0; lAttributeRow < lAttributes.RowCount; lAttributeRow++)
			{
				// Runs one query per attribute, passing 1 and 50 with the order "Vouch Desc, Name
				// Asc", so values with a higher Vouch come first and ties sort by name.
				SDataSet lValues = Belsalia.Component.SqlDbAttribute.GetItems(null, lAttributes.GetInt(lAttributeRow, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");

				StringBuilder lAttributeBuilder = new StringBuilder(lTemplate.Alternating.ToString());
				lAttributeBuilder.Replace("$Local$", Current.Path);
				// Replaces R[Column] for every column of the attribute row; a token in the
				// template that matches no column name stays in the output unchanged.
				for (int lColumn = 0; lColumn < lAttributes.Tables[0].Columns.Count; lColumn++) { lAttributeBuilder.Replace("R[" + lAttributes.Tables[0].Columns[lColumn].ColumnName + "]", HttpUtility.HtmlEncode(lAttributes.GetString(lAttributeRow, lAttributes.Tables[0].Columns[lColumn].ColumnName))); }

				HttpContext.Current.Response.Write(lAttributeBuilder.ToString());

				for (int lValueRow = 0; lValueRow < lValues.RowCount; lValueRow++)
				{
					StringBuilder lValueBuilder = new StringBuilder(lTemplate.Item.ToString());
					lValueBuilder.Replace("$Local$", Current.Path);
					// Value rows are filled the same way from the value table's own columns,
					// HTML-encoded.
					for (int lColumn = 0; lColumn < lValues.Tables[0].Columns.Count; lColumn++) { lValueBuilder.Replace("R[" + lValues.Tables[0].Columns[lColumn].ColumnName + "]", HttpUtility.HtmlEncode(lValues.GetString(lValueRow, lValues.Tables[0].Columns[lColumn].ColumnName))); }

					HttpContext.Current.Response.Write(lValueBuilder.ToString());
				}
			}

			lTemplate.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(lTemplate.Footer.ToString());
		}

		//详细信息
		public static void Detail( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);
			// The permission record for this user and file may be null; a null record is treated
			// the same as one without download rights.
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Exists(lTicket.UserId, FileId, 3);
			Belsalia.Component.DbFile lFile = Belsalia.Component.SqlDbFile.Detail(FileId);
			// Tags are key/value pairs for the file; each pair becomes one item row below.
			Belsalia.Data.SHashTable lTags = Process._File.GetTags(FileId);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Detail.htm";
			TemplateRepeater lTemplate = WebCache.GetTemplateRepeater(pTemplate, DateTime.Now.AddHours(1));

			// A read entry is logged only when the file exists, and it is logged before any output
			// is written.
			if (lFile != null) { Process.Log.Append(lFile.Name, "浏览文件（" + lFile.Name + "）", lTicket.UserId, Current.UserAddress, FileId, (int)Belsalia.Component.DbLogMaster.File, (int)Belsalia.Component.DbLogChild._File_Read, (int)Belsalia.Component.DbLogLevel.Middle); }

			lTemplate.Header.Replace("$Local$", Current.Path);
			lTemplate.Header.Replace("$FileId$", FileId.ToString());
			// When the file is missing, every file field is blanked, but the header is still
			// written with the requested FileId.
			lTemplate.Header.Replace("$Name$", lFile == null ? "" : HttpUtility.HtmlEncode(lFile.Name));
			// The remark goes through Base.ToHTML rather than HtmlEncode, unlike the other text
			// fields.
			lTemplate.Header.Replace("$Remark$", lFile == null ? "" : Base.ToHTML(lFile.Remark));
			lTemplate.Header.Replace("$OwnerId$", lFile == null ? "" : lFile.OwnerId.ToString());
			lTemplate.Header.Replace("$OwnerName$", lFile == null ? "" : HttpUtility.HtmlEncode(lFile.OwnerName));
			lTemplate.Header.Replace("$Extension$", lFile == null ? "" : HttpUtility.HtmlEncode(lFile.Type + "(" + lFile.Extension + ")"));
			lTemplate.Header.Replace("$LengthName$", lFile == null ? "" : Base.ToSize(lFile.Length));
			lTemplate.Header.Replace("$First$", lFile == null ? "" : lFile.First.ToString());
			lTemplate.Header.Replace("$Last$", lFile == null ? "" : lFile.Last.ToString());
			// The download area is shown only when a permission record exists and its
			// PopemDownload flag is set; otherwise it gets display:none.
			lTemplate.Header.Replace("$CanDownload$", lPopem != null && lPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(lTemplate.Header.ToString());

			// Both the tag name and the tag value are HTML-encoded into the R[Name] and R[Value]
			// tokens.
			foreach (string lKey in lTags.Keys)
			{
				StringBuilder lBuilder = new StringBuilder(lTemplate.Item.ToString());
				lBuilder.Replace("$Local$", Current.Path);
				lBuilder.Replace("R[Name]", HttpUtility.HtmlEncode(lKey));
				lBuilder.Replace("R[Value]", HttpUtility.HtmlEncode(lTags.GetString(lKey)));

				HttpContext.Current.Response.Write(lBuilder.ToString());
			}

			lTemplate.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(lTemplate.Footer.ToString());
		}

		//预览
		public static void Preview( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Preview.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);

			Belsalia.Component.DbFile lFile = Belsalia.Component.SqlDbFile.Detail(FileId);

			lBuilder.Replace("$Local$", Current.Path);
			// A missing file renders FileId 0 and an empty preview URL, so the template is still
			// written whole.
			if (lFile == null)
			{
				lBuilder.Replace("$FileId$",	"0");
				lBuilder.Replace("$Preview$",	"");
			}
			else
			{
				lBuilder.Replace("$FileId$",	FileId.ToString());
				// Builds the player URL from the id, the file's Last value and its extension; for
				// example, FileId 42 with extension mp3 gives Reader.ashx?FP/42/, then Last's
				// text, then .mp3.
				lBuilder.Replace("$Preview$",	"Main/Handler/Reader.ashx?FP/" + FileId + "/" + lFile.Last.ToString() + "." + lFile.Extension);
			}

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//文件日志
		public static void Logs( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);
			// The permission record here only decides whether the download area is visible.
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Exists(lTicket.UserId, FileId, 3);

			// Requests the log rows tied to this file under the File log category, passing 1 and
			// 12 as the final two arguments.
			SDataSet lLogs = Belsalia.Component.SqlDbLog.List(0, null, FileId, (int)Belsalia.Component.DbLogMaster.File, 0, null, null, 0, 1, 12);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Logs.htm";
			TemplateRepeater lTemplate = WebCache.GetTemplateRepeater(pTemplate, DateTime.Now.AddHours(1));

			lTemplate.Header.Replace("$Local$",			Current.Path);
			lTemplate.Header.Replace("$FileId$",		FileId.ToString());
			lTemplate.Header.Replace("$CanDownload$",	lPopem != null && lPopem.PopemDownload ? "" : "style=\"display:none;\"");

			HttpContext.Current.Response.Write(lTemplate.Header.ToString());

			for (int lRow = 0; lRow < lLogs.RowCount; lRow++)
			{
				StringBuilder lBuilder = new StringBuilder(lTemplate.Item.ToString());
				lBuilder.Replace("$Local$", Current.Path);
				// Each log column is HTML-encoded into its R[Column] token in turn.
				for (int lColumn = 0; lColumn < lLogs.Tables[0].Columns.Count; lColumn++) { lBuilder.Replace("R[" + lLogs.Tables[0].Columns[lColumn].ColumnName + "]", HttpUtility.HtmlEncode(lLogs.GetString(lRow, lLogs.Tables[0].Columns[lColumn].ColumnName))); }

				HttpContext.Current.Response.Write(lBuilder.ToString());
			}

			lTemplate.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(lTemplate.Footer.ToString());
		}

		//主题
		public static void Topics( int FileId, int PageId, int PageSize )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Exists(lTicket.UserId, FileId, 3);

			// Topics are fetched for the requested page and size; the same PageId and PageSize
			// feed the pager in the footer.
			SDataSet lTopics = Belsalia.Component.SqlDbFile.GetTopics(FileId, PageId, PageSize);
			Belsalia.Component.DbFile lFile = Belsalia.Component.SqlDbFile.Detail(FileId);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Topics.htm";
			TemplateDataList lTemplate = WebCache.GetTemplateDataList(pTemplate, DateTime.Now.AddHours(1));

			lTemplate.Header.Replace("$Local$",				Current.Path);
			lTemplate.Header.Replace("$FileId$",			FileId.ToString());
			lTemplate.Header.Replace("$Result$",			Control.Result());
			lTemplate.Header.Replace("$VouchCount$",		lFile == null ? "0" : lFile.VouchCount.ToString());
			// The nested condition enables posting only when all three hold: the user is signed
			// in, the file exists, and its Topic flag is set; any other case writes disabled.
			lTemplate.Header.Replace("$PostDisabled$",		lTicket.UserId > 0 ? lFile == null ? "disabled" : lFile.Topic ? "" : "disabled" : "disabled");
			// Voting follows the same three-way rule, using the file's Vote flag.
			lTemplate.Header.Replace("$VoteDisabled$",		lTicket.UserId > 0 ? lFile == null ? "disabled" : lFile.Vote ? "" : "disabled" : "disabled");
			lTemplate.Header.Replace("$CanDownload$",		lPopem != null && lPopem.PopemDownload ? "" : "style=\"display:none;\"");
			HttpContext.Current.Response.Write(lTemplate.Header.ToString());

			for (int lRow = 0; lRow < lTopics.RowCount; lRow++)
			{
				StringBuilder lBuilder = new StringBuilder(lTemplate.Item.ToString());
				lBuilder.Replace("$Local$", Current.Path);
				lBuilder.Replace("$FileId$", FileId.ToString());
				// The UserId greater than 0 test stops an anonymous ticket from matching topic
				// rows whose OwnerId equals its own id; edit permission on the file also grants
				// removal.
				if ((lTicket.UserId > 0 && lTicket.UserId == lTopics.GetInt(lRow, "OwnerId"))
					|| (lPopem != null && lPopem.PopemEdit))
				{
					// R[Remove] is replaced before the column loop, so this icon markup or the
					// empty string is what appears.
					lBuilder.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");	//如果是自己或者有编辑权限就显示删除
				}
				else
				{
					lBuilder.Replace("R[Remove]", "");
				}
				// The remaining R[Column] tokens take the topic row's HTML-encoded values.
				for (int lColumn = 0; lColumn < lTopics.Tables[0].Columns.Count; lColumn++) { lBuilder.Replace("R[" + lTopics.Tables[0].Columns[lColumn].ColumnName + "]", HttpUtility.HtmlEncode(lTopics.GetString(lRow, lTopics.Tables[0].Columns[lColumn].ColumnName))); }

				HttpContext.Current.Response.Write(lBuilder.ToString());
			}

			lTemplate.Footer.Replace("$Local$",			Current.Path);
			// The pager is built from GetPages on the topic set, using PageId as the link
			// parameter name in link mode.
			lTemplate.Footer.Replace("$Pages$",			Control.Pages(lTopics.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));
			HttpContext.Current.Response.Write(lTemplate.Footer.ToString());
		}

		//主题详细
		public static void TopicDetail( int FileId, int TopicId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Exists(lTicket.UserId, FileId, 3);

			// The topic lookup may return null, in which case every topic field renders empty.
			SHashTable lTopic = Belsalia.Component.SqlDbFile.GetTopic(TopicId);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\TopicDetail.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			lBuilder.Replace("$FileId$", FileId.ToString());
			lBuilder.Replace("$Name$",			lTopic == null ? "" : HttpUtility.HtmlEncode(lTopic.GetString("Name")));
			// The topic remark goes through Base.ToHTML, matching how Detail renders the file
			// remark.
			lBuilder.Replace("$Remark$",		lTopic == null ? "" : Base.ToHTML(lTopic.GetString("Remark")));
			lBuilder.Replace("$OwnerName$",		lTopic == null ? "" : HttpUtility.HtmlEncode(lTopic.GetString("OwnerName")));
			lBuilder.Replace("$First$",			lTopic == null ? "" : lTopic.GetString("First"));
			lBuilder.Replace("$CanDownload$",	lPopem != null && lPopem.PopemDownload ? "" : "style=\"display:none;\"");

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//发表主题
		public static void TopicPost( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Exists(lTicket.UserId, FileId, 3);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\TopicPost.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			lBuilder.Replace("$FileId$", FileId.ToString());
			// The only per-user value in this form is download visibility, derived from the file
			// permission record.
			lBuilder.Replace("$CanDownload$",	lPopem != null && lPopem.PopemDownload ? "" : "style=\"display:none;\"");

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//编辑文件
		public static void Edit( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Edit.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			lBuilder.Replace("$FileId$", FileId.ToString());

			// The file is loaded after the common placeholders are set; when it is missing, the
			// name, remark and attribute fields are blanked.
			Belsalia.Component.DbFile lFile = Belsalia.Component.SqlDbFile.Detail(FileId);

			if (lFile == null)
			{
				lBuilder.Replace("$Name$",			"");
				lBuilder.Replace("$Remark$",		"");
				lBuilder.Replace("$Attributes$",	"");
			}
			else
			{
				lBuilder.Replace("$Name$",			HttpUtility.HtmlEncode(lFile.Name));
				// In this edit form the remark is HTML-encoded as plain text, not passed through
				// ToHTML as on the detail page.
				lBuilder.Replace("$Remark$",		HttpUtility.HtmlEncode(lFile.Remark));
				// Builds the attribute editor for the file's own class; the false flag contrasts
				// with SetAttributes, which passes FileId 0 and true.
				lBuilder.Replace("$Attributes$",	Process.Class.GetEditAttributes(FileId, lFile.ClassId, "Music", false));
			}

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//权限概况
		public static void Popem( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\Popem.htm";
			TemplateRepeater lTemplate = WebCache.GetTemplateRepeater(pTemplate, DateTime.Now.AddHours(1));
			lTemplate.Header.Replace("$Local$", Current.Path);

			// Lists every permission row on this file; each row becomes one item line.
			SDataSet lPopems = Belsalia.Component.SqlDbPopem.List(FileId, 3);

			Belsalia.Component.DbFile lFile = Belsalia.Component.SqlDbFile.Detail(FileId);
			// A missing file only blanks the name; the permission rows are still listed.
			lTemplate.Header.Replace("$Name$",		lFile == null ? "" : HttpUtility.HtmlEncode(lFile.Name));
			lTemplate.Header.Replace("$FileId$",	FileId.ToString());
			lTemplate.Header.Replace("$Result$",	Control.Result());
			HttpContext.Current.Response.Write(lTemplate.Header.ToString());

			for (int lRow = 0; lRow < lPopems.RowCount; lRow++)
			{
				StringBuilder lBuilder = new StringBuilder(lTemplate.Item.ToString());
				lBuilder.Replace("$Local$", Current.Path);
				// Managers see every row as normal; other users see a row as disabled when its
				// Lock value is above 0. The token is set before the column loop fills the rest.
				lBuilder.Replace("R[TdCss]",	lTicket.Type == (int)Belsalia.Component.DbOwner.Manager ? "normal" : (lPopems.GetInt(lRow, "Lock") > 0 ? "disabled" : "normal"));
				for (int lColumn = 0; lColumn < lPopems.Tables[0].Columns.Count; lColumn++) { lBuilder.Replace("R[" + lPopems.Tables[0].Columns[lColumn].ColumnName + "]", HttpUtility.HtmlEncode(lPopems.GetString(lRow, lPopems.Tables[0].Columns[lColumn].ColumnName))); }

				HttpContext.Current.Response.Write(lBuilder.ToString());
			}

			lTemplate.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(lTemplate.Footer.ToString());
		}

		//添加授权
		public static void PopemAdd( int FileId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\PopemAdd.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			// Only the location and the file id go into this form.
			lBuilder.Replace("$FileId$", FileId.ToString());

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//编辑授权
		public static void PopemEdit( int FileId, int OwnerId, int OwnerType )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\PopemEdit.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			lBuilder.Replace("$FileId$", FileId.ToString());

			// The record is looked up by owner id, owner type and file.
			Belsalia.Component.DbPopem lPopem = Belsalia.Component.SqlDbPopem.Detail(OwnerId, OwnerType, FileId, 3);

			// With no record, the ids become 0, the names become empty, and every permission flag
			// becomes an empty string rather than 0.
			if (lPopem == null)
			{
				lBuilder.Replace("$OwnerId$",			"0");
				lBuilder.Replace("$OwnerType$",			"0");
				lBuilder.Replace("$OwnerName$",			"");
				lBuilder.Replace("$OwnerTypeName$",		"");
				lBuilder.Replace("$PopemCreate$",		string.Empty);
				lBuilder.Replace("$PopemWrite$",		string.Empty);
				lBuilder.Replace("$PopemEdit$",			string.Empty);
				lBuilder.Replace("$PopemRead$",			string.Empty);
				lBuilder.Replace("$PopemDownload$",		string.Empty);
			}
			else
			{
				lBuilder.Replace("$OwnerId$",			lPopem.OwnerId.ToString());
				lBuilder.Replace("$OwnerType$",			lPopem.OwnerType.ToString());
				lBuilder.Replace("$OwnerName$",			HttpUtility.HtmlEncode(lPopem.OwnerName));
				lBuilder.Replace("$OwnerTypeName$",		HttpUtility.HtmlEncode(lPopem.OwnerTypeName));
				// Existing flags render as "1" or "0" for the form controls.
				lBuilder.Replace("$PopemCreate$",		lPopem.PopemCreate ? "1" : "0");
				lBuilder.Replace("$PopemWrite$",		lPopem.PopemWrite ? "1" : "0");
				lBuilder.Replace("$PopemEdit$",			lPopem.PopemEdit ? "1" : "0");
				lBuilder.Replace("$PopemRead$",			lPopem.PopemRead ? "1" : "0");
				lBuilder.Replace("$PopemDownload$",		lPopem.PopemDownload ? "1" : "0");
			}

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}

		//设置属性
		public static void SetAttributes( string FilesId, int ClassId )
		{
			Belsalia.Component.DbTicket lTicket = Process.User.GetTicket(false);

			string pTemplate = Current.PhysicalPath + "Template\\Music\\SetAttributes.htm";

			string lTemplate = WebCache.GetTemplate(pTemplate, DateTime.Now.AddHours(1));

			StringBuilder lBuilder = new StringBuilder(lTemplate);
			lBuilder.Replace("$Local$", Current.Path);
			// FilesId is a raw request string; it is HTML-encoded before it is placed in the form.
			lBuilder.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));
			// Passes FileId 0 with the class id and true, so the editor is built from the class
			// alone and not from one file's values.
			lBuilder.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, "Music", true));

			HttpContext.Current.Response.Write(lBuilder.ToString());
		}
	}
}
