/*
 * Renders the HTML fragments of the software section: the page head, the file listing, an
 * attribute picker, file detail, logs, discussion topics, edit forms and per-owner permission
 * forms. Each public static method loads one template from the Template\Soft folder under the
 * application's physical path, fills its $Name$ placeholders by plain string replacement, and
 * writes the result straight to the current HTTP response. Repeating templates are split into a
 * header, row parts and a footer, written in that order; in each row, every R[Column] marker gets
 * the HTML-encoded value of the dataset column with that name. Several methods also load the
 * viewer's permission record for the file, and that record decides whether download elements are
 * hidden. The class keeps no state of its own, so each call reads the request, cookies, session
 * and data layer afresh.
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
	#region Soft
	public class Soft
	{
		/// <summary>
		/// Writes the page head, combining the optional page title with the configured site name.
		/// </summary>
		public static void Meta(string Title)
		{
			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Meta.htm";

			// Templates are cached for up to an hour; a template file changed on disk is read again
			// at once.
			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);

			// A title that Base.IsNull treats as empty gives just the site name; otherwise the
			// title comes first, so "Setup" on a site named "Tools" gives "Setup - Tools".
			tContent.Replace("$Title$", (Base.IsNull(Title)? "" : Title + " - ") + Setting.Name);

			// $Local$ gets Current.Path, the base the templates prepend to their links and image
			// URLs, as the remove icon in Topics shows.
			tContent.Replace("$Local$", Current.Path);


			HttpContext.Current.Response.Write(tContent.ToString());

		}










		/// <summary>
		/// Writes the first page of the file list for one class, using the page size and sort order
		/// that the list view keeps in cookies.
		/// </summary>
		public static void Default(int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			// Any cookie value that does not come out as a positive number falls back to the
			// 24-row default passed below.
			int pageSize = Base.ToInt(Current.Cookie("_LISTVIEW_SOFT_PAGESIZE"));

			// The sort cookie is URL-decoded first and then passed unchanged to GetFileList as its
			// final argument.
			string order = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_SOFT_ORDER"));

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Default.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);


			tContent.Replace("$Local$", Current.Path);
			tContent.Replace("$ClassId$", ClassId.ToString());
			// The date range fields always start blank on this page.
			tContent.Replace("$StartDate$", "");
			tContent.Replace("$EndDate$", "");
			// $Ticket$ becomes the literal text true or false, so template script can tell a
			// signed-in viewer (UserId above zero) from a guest.
			tContent.Replace("$Ticket$", (dbTicket.UserId > 0 ? "true" : "false"));

			// For guests, owner-only elements are hidden with an inline display:none; they stay in
			// the markup.
			tContent.Replace("$JustOwner$", (dbTicket.UserId > 0 ? "" : "style=\"display:none;\""));
			// "Soft" keeps the list in this section, and the page number is fixed at 1. For
			// example, a size cookie of "50" gives 50 rows, while "0" or no cookie gives 24.
			tContent.Replace("$Files$", Process._File.GetFileList
				(
					null, 
					null,
					"Soft",
					ClassId,
					"",
					"",
					0,
					0,
					1,
					pageSize > 0 ? pageSize : 24,
					order
				));

			HttpContext.Current.Response.Write(tContent.ToString());


			// The listing's URL is stored in the session under EasyFRMS_Return on every render, so
			// it holds the most recently shown listing.
			Current.Session("EasyFRMS_Return", Current.Url);

		}










		/// <summary>
		/// For each attribute of the class, writes an Alternating block with the attribute's own
		/// columns, followed by Item blocks for that attribute's values.
		/// </summary>
		public static void SelectAttributes(int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);


			SDataSet dataSet = SqlDbAttribute.List(ClassId);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\SelectAttributes.htm";

			TemplateDataList template = WebCache.GetTemplateDataList(TemplatePath, DateTime.Now.AddHours(1));

			template.Header.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(template.Header.ToString());


			StringBuilder tContent;

			for (int i = 0; i < dataSet.RowCount; i++)
			{
				// Only the first 50 items are fetched, sorted by Vouch descending and then Name
				// ascending, so an attribute with 60 items shows 50.
				SDataSet subDataSet = SqlDbAttribute.GetItems(null, dataSet.GetInt(i, "AttributeId"), 1,50, "Vouch Desc, Name Asc");

				// Each row starts from a new StringBuilder copied from the template part, because
				// Replace changes a builder in place and would otherwise carry the first row's
				// values into every later row.
				tContent = new StringBuilder(template.Alternating.ToString());

				tContent.Replace("$Local$", Current.Path);

				for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
				{
					// For example, a Name column holding "A&B" turns R[Name] into "A&amp;B"; a
					// marker with no matching column is left as written.
					tContent.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]",
						HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
				}

				HttpContext.Current.Response.Write(tContent.ToString());


				for (int l = 0; l < subDataSet.RowCount; l++)
				{
					tContent = new StringBuilder(template.Item.ToString());

					tContent.Replace("$Local$", Current.Path);

					for (int k = 0; k < subDataSet.Tables[0].Columns.Count; k++)
					{
						tContent.Replace("R[" + subDataSet.Tables[0].Columns[k].ColumnName + "]",
							HttpUtility.HtmlEncode(subDataSet.GetString(l, subDataSet.Tables[0].Columns[k].ColumnName)));
					}

					HttpContext.Current.Response.Write(tContent.ToString());
				}
			}

			template.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(template.Footer.ToString());
		}










		/// <summary>
		/// Shows one file: the header carries its fields, then one Item per tag is written, then
		/// the footer.
		/// </summary>
		public static void Detail(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			// The permission record is looked up for the viewer, this file and the Soft section; a
			// null result counts as having no rights.
			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, (int)DbImpart.Soft);

			DbFile dbFile = SqlDbFile.Detail(FileId);

			SHashTable fileTags = Process._File.GetTags(FileId);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Detail.htm";

			TemplateRepeater template = WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));

			if (dbFile != null)
			{
				// A view is logged before any output, and only when the file exists, with the
				// viewer's id and network address.
				Process.Log.Append(dbFile.Name, "浏览文件（" + dbFile.Name + "）", dbTicket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
			}

			template.Header.Replace("$Local$", Current.Path);

			template.Header.Replace("$FileId$", FileId.ToString());

			// When the file is missing, every field below renders empty, but the tag rows and
			// footer are still written.
			template.Header.Replace("$Name$", (dbFile == null? "" : HttpUtility.HtmlEncode(dbFile.Name)));

			// Remark goes through the ToHTML extension rather than HtmlEncode, so the description
			// is turned into formatted HTML by that method.
			template.Header.Replace("$Remark$", (dbFile == null? "" : dbFile.Remark.ToHTML()));

			template.Header.Replace("$OwnerId$", (dbFile == null? "" : dbFile.OwnerId.ToString()));

			template.Header.Replace("$OwnerName$", (dbFile == null? "" : HttpUtility.HtmlEncode(dbFile.OwnerName)));

			template.Header.Replace("$Extension$", (dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Type + "(" + dbFile.Extension + ")")));

			// The byte length is shown through the ToSize extension, not as a raw number.
			template.Header.Replace("$LengthName$", (dbFile == null ? "" : dbFile.Length.ToSize()));

			template.Header.Replace("$First$", (dbFile == null ? "" : dbFile.First.ToString()));

			template.Header.Replace("$Last$", (dbFile == null ? "" : dbFile.Last.ToString()));

			// The download section stays visible only when a permission record exists and
			// PopemDownload is set; a missing record hides it just as a false flag does.
			template.Header.Replace("$CanDownload$", (dbPopem != null && dbPopem.PopemDownload? "" : "style=\"display:none;\""));

			HttpContext.Current.Response.Write(template.Header.ToString());


			// Each tag key fills R[Name] and its value fills R[Value], in the order the table
			// yields its keys, and both are HTML-encoded.
			foreach (string key in fileTags.Keys)
			{
				StringBuilder tContent = new StringBuilder(template.Item.ToString());

				tContent.Replace("$Local$", Current.Path);

				tContent.Replace("R[Name]", HttpUtility.HtmlEncode(key));

				tContent.Replace("R[Value]", HttpUtility.HtmlEncode(fileTags.GetString(key)));

				HttpContext.Current.Response.Write(tContent.ToString());
			}


			template.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(template.Footer.ToString());
		}










		/// <summary>
		/// Lists log entries that belong to this file under the File log category, using the same
		/// header, row and footer pattern as the other lists.
		/// </summary>
		public static void Logs(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, (int)DbImpart.Soft);

			SDataSet dataSet = SqlDbLog.List(0, null, FileId, (int)DbLogMaster.File, 0, null, null, 0, 1, 12);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Logs.htm";

			TemplateRepeater template = WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));

			template.Header.Replace("$Local$", Current.Path);

			template.Header.Replace("$FileId$", FileId.ToString());

			template.Header.Replace("$CanDownload$", (dbPopem != null && dbPopem.PopemDownload? "" : "style=\"display:none;\""));

			HttpContext.Current.Response.Write(template.Header.ToString());


			for (int i = 0; i < dataSet.RowCount; i++)
			{
				StringBuilder tContent = new StringBuilder(template.Item.ToString());

				tContent.Replace("$Local$", Current.Path);

				for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
				{
					tContent.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]",
						HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
				}

				HttpContext.Current.Response.Write(tContent.ToString());
			}

			template.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(template.Footer.ToString());
		}










		/// <summary>
		/// Writes one page of discussion topics for a file, together with the post and vote
		/// controls and page links.
		/// </summary>
		public static void Topics(int FileId, int PageId, int PageSize)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, (int)DbImpart.Soft);

			// PageId and PageSize are passed straight through, and the same values later build the
			// page links in the footer.
			SDataSet dataSet = SqlDbFile.GetTopics(FileId, PageId, PageSize);

			DbFile dbFile = SqlDbFile.Detail(FileId);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Topics.htm";

			TemplateDataList template = WebCache.GetTemplateDataList(TemplatePath, DateTime.Now.AddHours(1));

			template.Header.Replace("$Local$", Current.Path);

			template.Header.Replace("$FileId$", FileId.ToString());

			// $Result$ takes whatever Control.Result returns, for example the message left by a
			// previous post.
			template.Header.Replace("$Result$", Control.Result());

			template.Header.Replace("$VouchCount$", (dbFile == null? "0" : dbFile.VouchCount.ToString()));

			// Posting is enabled only for a signed-in viewer when the file exists and allows
			// topics; a guest, a missing file or Topic being false all give "disabled".
			template.Header.Replace("$PostDisabled$", (dbTicket.UserId > 0? (dbFile == null? "disabled" : (dbFile.Topic ? "" : "disabled")) : "disabled"));

			// Voting follows the same chain of checks as posting, but uses the file's Vote flag.
			template.Header.Replace("$VoteDisabled$", (dbTicket.UserId > 0? (dbFile == null? "disabled" : (dbFile.Vote ? "" : "disabled")) : "disabled"));

			template.Header.Replace("$CanDownload$", (dbPopem != null && dbPopem.PopemDownload? "" : "style=\"display:none;\""));

			HttpContext.Current.Response.Write(template.Header.ToString());


			for (int i = 0; i < dataSet.RowCount; i++)
			{
				StringBuilder tContent = new StringBuilder(template.Item.ToString());

				tContent.Replace("$Local$", Current.Path);

				tContent.Replace("$FileId$", FileId.ToString());

				// && binds tighter than ||, so the icon shows either to a signed-in author of this
				// topic or to anyone whose permission record grants editing.
				if (dbTicket.UserId > 0 && dbTicket.UserId == dataSet.GetInt(i, "OwnerId") || dbPopem != null && dbPopem.PopemEdit)
				{
					// R[Remove] is filled before the column loop, so a dataset column named Remove
					// cannot replace it.
					tContent.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
				}
				else
				{
					tContent.Replace("R[Remove]", "");
				}

				for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
				{
					tContent.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]",
						HttpUtility.HtmlEncode(dataSet.GetString(i, dataSet.Tables[0].Columns[j].ColumnName)));
				}

				HttpContext.Current.Response.Write(tContent.ToString());
			}

			template.Footer.Replace("$Local$", Current.Path);

			// Page links are built from the dataset's page count for this PageSize, and each link
			// carries the page in a PageId parameter.
			template.Footer.Replace("$Pages$", Control.Pages(dataSet.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));

			HttpContext.Current.Response.Write(template.Footer.ToString());
		}










		/// <summary>
		/// Shows one topic, chosen by TopicId alone; FileId is used only for links and for the
		/// permission lookup.
		/// </summary>
		public static void TopicDetail(int FileId, int TopicId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, (int)DbImpart.Soft);
			
			// A null result leaves every topic field blank on the page.
			SHashTable hashTable = SqlDbFile.GetTopic(TopicId);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\TopicDetail.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);

			tContent.Replace("$Local$", Current.Path);

			tContent.Replace("$FileId$", FileId.ToString());

			tContent.Replace("$Name$", (hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("Name"))));

			// As in Detail, the topic body goes through ToHTML, while the other fields are
			// HTML-encoded.
			tContent.Replace("$Remark$", (hashTable == null ? "" : hashTable.GetString("Remark").ToHTML()));

			tContent.Replace("$OwnerName$", (hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("OwnerName"))));

			tContent.Replace("$First$", (hashTable == null ? "" : HttpUtility.HtmlEncode(hashTable.GetString("First"))));

			tContent.Replace("$CanDownload$", (dbPopem != null && dbPopem.PopemDownload? "" : "style=\"display:none;\""));

			HttpContext.Current.Response.Write(tContent.ToString());
		}










		/// <summary>
		/// Writes an empty post form tied to the file, with the download link gated as on the other
		/// file pages.
		/// </summary>
		public static void TopicPost(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, (int)DbImpart.Soft);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\TopicPost.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);

			tContent.Replace("$Local$", Current.Path);

			tContent.Replace("$FileId$", FileId.ToString());

			tContent.Replace("$CanDownload$", (dbPopem != null && dbPopem.PopemDownload? "" : "style=\"display:none;\""));

			HttpContext.Current.Response.Write(tContent.ToString());
		}










		/// <summary>
		/// Fills the edit form for a file; when the file is missing, FileId is still written and
		/// the fields stay empty.
		/// </summary>
		public static void Edit(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Edit.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);


			tContent.Replace("$Local$", Current.Path);

			tContent.Replace("$FileId$", FileId.ToString());


			DbFile dbFile = SqlDbFile.Detail(FileId);

			if (dbFile == null)
			{
				tContent.Replace("$Name$", "");

				tContent.Replace("$Remark$", "");

				tContent.Replace("$Attributes$", "");
			}
			else
			{
				tContent.Replace("$Name$", HttpUtility.HtmlEncode(dbFile.Name));

				// Unlike Detail, Remark is HTML-encoded here, so the form shows the stored text as
				// it is rather than formatted.
				tContent.Replace("$Remark$", HttpUtility.HtmlEncode(dbFile.Remark));

				// false offers the special attributes too; SetAttributes passes true to leave them
				// out.
				tContent.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, dbFile.ClassId, "Soft", false));
			}


			HttpContext.Current.Response.Write(tContent.ToString());
		}










		/// <summary>
		/// Lists every permission record for the file in the Soft section, one Item per owner.
		/// </summary>
		public static void Popem(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\Popem.htm";

			TemplateRepeater template = WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));

			template.Header.Replace("$Local$", Current.Path);

			SDataSet dataSet = SqlDbPopem.List(FileId, (int)DbImpart.Soft);

			DbFile dbFile = SqlDbFile.Detail(FileId);
			

			template.Header.Replace("$Name$", (dbFile == null) ? "" : HttpUtility.HtmlEncode(dbFile.Name));

			template.Header.Replace("$FileId$", FileId.ToString());

			template.Header.Replace("$Result$", Control.Result());

			HttpContext.Current.Response.Write(template.Header.ToString());


			for (int i = 0; i < dataSet.RowCount; i++)
			{
				StringBuilder tContent = new StringBuilder(template.Item.ToString());

				tContent.Replace("$Local$", Current.Path);

				// Managers always get "normal"; for anyone else, a row whose Lock value is above
				// zero gets "disabled". For example, Lock 1 seen by an ordinary user gives
				// "disabled".
				tContent.Replace("R[TdCss]", dbTicket.Type == (int) DbOwner.Manager ? "normal" : (dataSet.GetInt(i,"Lock") > 0? "disabled" : "normal"));

				for (int j = 0; j < dataSet.Tables[0].Columns.Count; j++)
				{
					tContent.Replace("R[" + dataSet.Tables[0].Columns[j].ColumnName + "]",
						HttpUtility.HtmlEncode(dataSet.GetString(i,dataSet.Tables[0].Columns[j].ColumnName)));
				}

				HttpContext.Current.Response.Write(tContent.ToString());
			}


			template.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(template.Footer.ToString());
		}










		/// <summary>
		/// Writes an empty form for adding a permission record; only $Local$ and $FileId$ are
		/// filled.
		/// </summary>
		public static void PopemAdd(int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\PopemAdd.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);


			tContent.Replace("$Local$", Current.Path);

			tContent.Replace("$FileId$", FileId.ToString());


			HttpContext.Current.Response.Write(tContent.ToString());
		}










		/// <summary>
		/// Loads the permission record for one owner id and owner type on this file and writes it
		/// into the edit form.
		/// </summary>
		public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\PopemEdit.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);


			tContent.Replace("$Local$", Current.Path);

			tContent.Replace("$FileId$", FileId.ToString());

			DbPopem dbPopem = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, (int)DbImpart.Soft);

			if (dbPopem == null)
			{
				// With no record, the owner id and type become "0" and the names become empty.
				tContent.Replace("$OwnerId$", "0");

				tContent.Replace("$OwnerType$", "0");

				tContent.Replace("$OwnerName$", "");

				tContent.Replace("$OwnerTypeName$", "");

				// The flags become empty strings rather than "0" when there is no record, so the
				// template can tell that no record exists.
				tContent.Replace("$PopemCreate$", string.Empty);

				tContent.Replace("$PopemWrite$", string.Empty);

				tContent.Replace("$PopemEdit$", string.Empty);

				tContent.Replace("$PopemRead$", string.Empty);

				tContent.Replace("$PopemDownload$", string.Empty);
			}
			else
			{
				tContent.Replace("$OwnerId$", dbPopem.OwnerId.ToString());

				tContent.Replace("$OwnerType$", dbPopem.OwnerType.ToString());

				tContent.Replace("$OwnerName$", HttpUtility.HtmlEncode(dbPopem.OwnerName));

				tContent.Replace("$OwnerTypeName$", HttpUtility.HtmlEncode(dbPopem.OwnerTypeName));

				// Each flag becomes "1" or "0"; for example, a record that grants download only
				// gives 0, 0, 0, 0, 1 across the five flags.
				tContent.Replace("$PopemCreate$", (dbPopem.PopemCreate? "1" : "0"));

				tContent.Replace("$PopemWrite$", (dbPopem.PopemWrite? "1" : "0"));

				tContent.Replace("$PopemEdit$", (dbPopem.PopemEdit ? "1" : "0"));

				tContent.Replace("$PopemRead$", (dbPopem.PopemRead ? "1" : "0"));

				tContent.Replace("$PopemDownload$", (dbPopem.PopemDownload ? "1" : "0"));
			}


			HttpContext.Current.Response.Write(tContent.ToString());
		}










		/// <summary>
		/// Writes the form that sets attributes for the files named in FilesId within one class.
		/// </summary>
		public static void SetAttributes(string FilesId, int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			//获取模板
			string TemplatePath = Current.PhysicalPath + "Template\\Soft\\SetAttributes.htm";

			string Template = WebCache.GetTemplate(TemplatePath, DateTime.Now.AddHours(1));

			StringBuilder tContent = new StringBuilder(Template);


			tContent.Replace("$Local$", Current.Path);

			// FilesId is written into the markup as HTML-encoded text and is never parsed here.
			tContent.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));

			// File id 0 has no tags, so every field starts empty; true leaves the special
			// attributes out.
			tContent.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, "Soft", true));

			HttpContext.Current.Response.Write(tContent.ToString());
		}
	}
	#endregion
}
