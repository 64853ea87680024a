/*
 * Renders HTML pages for file classes whose template folder is chosen at run time by ClassName.
 * Each public static method loads a cached template from Template\<ClassName>\, fills $Name$
 * placeholders and R[Column] row tokens, and writes the text straight to the current HTTP
 * response. Repeater and data-list templates are written in order: Header, then one Item (or an
 * Alternating block plus Items) per row, then Footer, so the output streams as it is built. Data
 * comes from the Sql* classes and Process helpers. Each method reads the current user's ticket
 * first, and that ticket decides the signed-in flags and the permission-based styling.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.IO;

using Belsalia;
using Belsalia.Data;
using Belsalia.Component;
using Belsalia.Extand;
using Belsalia.Handler;
using Belsalia.IO;

namespace Partial
{
	public class Unknown
	{
		/// <summary>
		/// Writes the page head from the class's Meta.htm. With Title "Report" the title becomes
		/// "Report - " followed by Setting.Name. A Title that Base.IsNull treats as empty leaves
		/// only the site name.
		/// </summary>
		public static void Meta(string ClassName, string Title)
		{
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Meta.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			#region 将Meta.htm模板当作文件路劲输出
			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Title$", (Base.IsNull(Title) ? "" : (Title + " - ")) + Setting.Name);					//重写标题Title
			sb.Replace("$Local$", Current.Path);
			#endregion

			//输出生成好的代码
			HttpContext.Current.Response.Write(sb.ToString());
		}
		public static void Default(string ClassName, int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			// Cookie names are built from the upper-cased ClassName, so "Soft" reads
			// _LISTVIEW_SOFT_PAGESIZE and _LISTVIEW_SOFT_ORDER. A missing or non-positive page
			// size falls back to 24 further down.
			int pageSize = Base.ToInt(Current.Cookie("_LISTVIEW_" + ClassName.ToUpper() + "_PAGESIZE"));										//Cookie读，每页显示多少条记录(Belsalia.List.ListView.js+InitPageSize)
			string order = HttpContext.Current.Server.UrlDecode(Current.Cookie("_LISTVIEW_" + ClassName.ToUpper() + "_ORDER"));				//Cookie读，排序方式(Belsalia.List.ListView.js+Setting)

			//加载组建
			string FilePath = Current.PhysicalPath + "Template\\"+ClassName+"\\Default.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			#region 将Default.htm模板当作文件路劲输出
			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$ClassId$", ClassId.ToString());
			sb.Replace("$StartDate$", "");
			sb.Replace("$EndDate$", "");
			// Both flags depend only on UserId > 0. A signed-in user gets "true" and visible owner
			// controls; an anonymous visitor gets "false" and an inline display:none.
			sb.Replace("$Ticket$", (dbTicket.UserId > 0 ? "true" : "false"));
			sb.Replace("$JustOwner$", (dbTicket.UserId > 0 ? "" : "style=\"display:none;\""));

			//加载存储服务器（加载文件列表）
			sb.Replace("$Files$", Process._File.GetFileList(null, null, ClassName, ClassId, "", "", 0, 0, 1, pageSize > 0 ? pageSize : 24, order));

			#endregion

			//输出生成好的代码
			HttpContext.Current.Response.Write(sb.ToString());


			// The return URL is stored only after the page has been written, so an exception while
			// building the listing leaves any earlier session value in place.
			Current.Session("EasyFRMS_Return", Current.Url);
		}
		/// <summary>
		/// Writes an attribute picker: Header, then for each attribute of the class an Alternating
		/// block followed by Item blocks for its values, then Footer. A class with no attributes
		/// produces only Header and Footer.
		/// </summary>
		public static void SelectAttributes(string ClassName, int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			SDataSet s_Attribute = SqlDbAttribute.List(ClassId);

			#region 将SelectAttributes.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\SelectAttributes.htm";
			TemplateDataList TL = WebCache.GetTemplateDataList(FilePath, DateTime.Now.AddHours(1.0));

			TL.Header.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(TL.Header.ToString());
			for (int i = 0; i < s_Attribute.RowCount; i++)
			{
				// Only the first page of 50 values is fetched, highest Vouch first and then by
				// Name, so an attribute's 51st and later values never appear.
				SDataSet s_List = SqlDbAttribute.GetItems(null, s_Attribute.GetInt(i, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");

				//输出Alternating
				StringBuilder s = new StringBuilder(TL.Alternating.ToString());
				// Each block starts from a fresh copy of the template section, so the tokens
				// replaced for one row are still present in the pattern for the next row.
				s.Replace("$Local$", Current.Path);
				for (int j = 0; j < s_Attribute.Tables[0].Columns.Count; j++)
				{
					// Each R[Column] token becomes that column's HTML-encoded value for row i. A
					// token that names no column stays in the output as literal text.
					s.Replace("R[" + s_Attribute.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(s_Attribute.GetString(i, s_Attribute.Tables[0].Columns[j].ColumnName)));
				}
				HttpContext.Current.Response.Write(s.ToString());

				for (int j = 0; j < s_List.RowCount; j++)
				{
					//循环输出
					StringBuilder sb = new StringBuilder(TL.Item.ToString());
					sb.Replace("$Local$", Current.Path);
					for (int k = 0; k < s_List.Tables[0].Columns.Count; k++)
					{

						sb.Replace("R[" + s_List.Tables[0].Columns[k].ColumnName + "]", HttpUtility.HtmlEncode(s_List.GetString(j, s_List.Tables[0].Columns[k].ColumnName)));
					}

					HttpContext.Current.Response.Write(sb.ToString());
				}
			}

			TL.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}

		/// <summary>
		/// Writes file details: a Header with the file's fields, one Item per tag key with R[Name]
		/// and R[Value], then the Footer. Unlike Preview, it appends no read entry to the log. A
		/// missing file leaves every header field empty, while tags are still listed from GetTags.
		/// </summary>
		public static void Detail(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			SHashTable h_Tag = Process._File.GetTags(FileId);


			#region 将Detail.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Detail.htm";
			TemplateRepeater TL = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1.0));

			TL.Header.Replace("$Local$", Current.Path);
			TL.Header.Replace("$FileId$", FileId.ToString());
			TL.Header.Replace("$Name$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.Name)));
			TL.Header.Replace("$Remark$", (null == dbFile ? "" : dbFile.Remark));
			TL.Header.Replace("$OwnerId$", (null == dbFile ? "" : dbFile.OwnerId.ToString()));
			TL.Header.Replace("$OwnerName$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.OwnerName)));
			TL.Header.Replace("$Extension$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.Type + "(" + dbFile.Extension + ")")));
			TL.Header.Replace("$LengthName$", (null == dbFile ? "" : Base.ToSize(dbFile.Length)));
			TL.Header.Replace("$First$", (null == dbFile ? "" : dbFile.First.ToString()));
			TL.Header.Replace("$Last$", (null == dbFile ? "" : dbFile.Last.ToString()));

			HttpContext.Current.Response.Write(TL.Header.ToString());
			foreach (string s in h_Tag.Keys)
			{
				StringBuilder s1 = new StringBuilder(TL.Item.ToString());
				s1.Replace("$Local$", Current.Path);
				s1.Replace("R[Name]", HttpUtility.HtmlEncode(s));
				s1.Replace("R[Value]", HttpUtility.HtmlEncode(h_Tag.GetString(s)));

				HttpContext.Current.Response.Write(s1.ToString());
			}

			TL.Footer.Replace("$Local$", Current.Path);

			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}
		/// <summary>
		/// Writes the preview block. A missing file gets FileId 0 and the no-preview icon. An
		/// existing file is logged as read and then points at Reader.ashx.
		/// </summary>
		public static void Preview(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			#region 将Preview.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Preview.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			sb.Replace("$Local$", Current.Path);
			if (dbFile == null)
			{
				sb.Replace("$FileId$", "0");
				sb.Replace("$Preview$", "Template/Image/icon_thumb_nopreview.gif");
			}
			else
			{
				// The read entry is appended only for an existing file, so an unknown id never
				// writes to the log.
				Process.Log.Append(dbFile.Name, "浏览文件（" + dbFile.Name + "）", dbTicket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);

				sb.Replace("$FileId$", FileId.ToString());
				// The path joins the id, Last and the extension after the FP marker. For FileId 15
				// and Extension "png" it reads Main/Handler/Reader.ashx?FP/15/, then the text of
				// Last, then .png.
				sb.Replace("$Preview$", "Main/Handler/Reader.ashx?FP/" + FileId + "/" + dbFile.Last.ToString() + "."  +dbFile.Extension);
			}
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
		/// <summary>
		/// Produces the same header fields and tag rows as Detail, but renders them from Tags.htm
		/// instead of Detail.htm.
		/// </summary>
		public static void Tags(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
            DbFile dbFile = SqlDbFile.Detail(FileId);
            SHashTable h_Tag = Process._File.GetTags(FileId);

            #region 将Tags.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Tags.htm";
            TemplateRepeater TL = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1.0));

            TL.Header.Replace("$Local$", Current.Path);
            TL.Header.Replace("$FileId$", FileId.ToString());
            TL.Header.Replace("$Name$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.Name)));
            TL.Header.Replace("$Remark$", (null == dbFile ? "" : dbFile.Remark));
            TL.Header.Replace("$OwnerId$", (null == dbFile ? "" : dbFile.OwnerId.ToString()));
            TL.Header.Replace("$OwnerName$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.OwnerName)));
            TL.Header.Replace("$Extension$", (null == dbFile ? "" : HttpUtility.HtmlEncode(dbFile.Type + "(" + dbFile.Extension + ")")));
            TL.Header.Replace("$LengthName$", (null == dbFile ? "" : Base.ToSize(dbFile.Length)));
            TL.Header.Replace("$First$", (null == dbFile ? "" : dbFile.First.ToString()));
            TL.Header.Replace("$Last$", (null == dbFile ? "" : dbFile.Last.ToString()));

            HttpContext.Current.Response.Write(TL.Header.ToString());
            foreach (string s in h_Tag.Keys)
            {
                StringBuilder s1 = new StringBuilder(TL.Item.ToString());
                s1.Replace("$Local$", Current.Path);
                s1.Replace("R[Name]", HttpUtility.HtmlEncode(s));
                s1.Replace("R[Value]", HttpUtility.HtmlEncode(h_Tag.GetString(s)));

                HttpContext.Current.Response.Write(s1.ToString());
            }

            TL.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}
		/// <summary>
		/// Shows only the first page of at most 12 log entries for this file in the File log
		/// category. No pager is written.
		/// </summary>
		public static void Logs(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			SDataSet s_List = SqlDbLog.List(0, null, FileId, (int)DbLogMaster.File, 0, null, null, 0, 1, 12);

			#region 将Logs.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Logs.htm";
			TemplateRepeater TL = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1.0));

			TL.Header.Replace("$Local$", Current.Path);
			TL.Header.Replace("$FileId$", FileId.ToString());
			HttpContext.Current.Response.Write(TL.Header.ToString());

			for (int i = 0; i < s_List.RowCount; i++)
			{
				//循环输出Item
				StringBuilder sb = new StringBuilder(TL.Item.ToString());
				sb.Replace("$Local$", Current.Path);
				for (int j = 0; j < s_List.Tables[0].Columns.Count; j++)
				{
					sb.Replace("R[" + s_List.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(s_List.GetString(i, s_List.Tables[0].Columns[j].ColumnName)));
				}
				HttpContext.Current.Response.Write(sb.ToString());
			}

			TL.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}
		/// <summary>
		/// Writes one page of topics with the pager in the footer. The same PageId and PageSize
		/// feed both the query and GetPages, which keeps the pager in step with the rows shown.
		/// </summary>
		public static void Topics(string ClassName, int FileId, int PageId, int PageSize)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			// This permission entry is used below only for the remove icon, and every use first
			// checks it for null.
			DbPopem dbPopem = SqlDbPopem.Exists(dbTicket.UserId, FileId, 3);  
			SDataSet s_List = SqlDbFile.GetTopics(FileId, PageId, PageSize);

			#region 将Topic.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Topics.htm";
			TemplateDataList TL = WebCache.GetTemplateDataList(FilePath, DateTime.Now.AddHours(1.0));

			TL.Header.Replace("$Local$", Current.Path);
			TL.Header.Replace("$FileId$", FileId.ToString());
			TL.Header.Replace("$Result$", Control.Result());
            DbFile dbFile = SqlDbFile.Detail(FileId);
			TL.Header.Replace("$VouchCount$", (dbFile == null ? "0" : dbFile.VouchCount.ToString()));
			// Posting is enabled only for a signed-in user on an existing file whose Topic flag is
			// set; every other case renders "disabled". Voting follows the same rule, using the
			// Vote flag.
			TL.Header.Replace("$PostDisabled$", (dbTicket.UserId > 0 ? (dbFile == null ? "disabled" : (dbFile.Topic ? "" : "disabled")) : "disabled"));
			TL.Header.Replace("$VoteDisabled$", (dbTicket.UserId > 0 ? (dbFile == null ? "disabled" : (dbFile.Vote ? "" : "disabled")) : "disabled"));

			HttpContext.Current.Response.Write(TL.Header.ToString());
			for (int i = 0; i < s_List.RowCount; i++)
			{
				//循环输出Item
				StringBuilder sb = new StringBuilder(TL.Item.ToString());
				sb.Replace("$Local$", Current.Path);
				sb.Replace("$FileId$", FileId.ToString());
				// The remove icon shows when the signed-in user owns the topic row or holds edit
				// permission on the file. R[Remove] is filled before the column loop, so a column
				// named Remove cannot supply it.
				if ((dbTicket.UserId > 0 && dbTicket.UserId == s_List.GetInt(i, "OwnerId")) || (null != dbPopem && dbPopem.PopemEdit))
				{
					sb.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
				}
				else
				{
					//没有权限
					sb.Replace("R[Remove]", "");
				}

				for (int j = 0; j < s_List.Tables[0].Columns.Count; j++)
				{
					sb.Replace("R[" + s_List.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(s_List.GetString(i, s_List.Tables[0].Columns[j].ColumnName)));
				}

				HttpContext.Current.Response.Write(sb.ToString());
			}

			TL.Footer.Replace("$Local$", Current.Path);
			TL.Footer.Replace("$Pages$", Control.Pages(s_List.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));
			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}
		/// <summary>
		/// Renders one topic. When GetTopic returns null every field is empty. Remark goes through
		/// Base.ToHTML rather than HtmlEncode.
		/// </summary>
		public static void TopicDetail(string ClassName, int FileId, int TopicId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);
			SHashTable h_Topic = SqlDbFile.GetTopic(TopicId);

			#region 将TopicDetail.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\TopicDetail.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FileId$", FileId.ToString());
			sb.Replace("$Name$", (null == h_Topic ? "" : HttpUtility.HtmlEncode(h_Topic.GetString("Name"))));
			sb.Replace("$Remark$", (null == h_Topic ? "" : Base.ToHTML(h_Topic.GetString("Remark"))));
			sb.Replace("$OwnerName$", (null == h_Topic ? "" : HttpUtility.HtmlEncode(h_Topic.GetString("OwnerName"))));
			sb.Replace("$First$", (null == h_Topic ? "" : h_Topic.GetString("First")));
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
		/// <summary>
		/// Fills only the path and the file id into the posting form. Apart from the ticket,
		/// nothing is read.
		/// </summary>
		public static void TopicPost(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将TopicPost.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\TopicPost.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FileId$", FileId.ToString());
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
		/// <summary>
		/// Type chooses where $Remark$ comes from: 0 uses the stored Remark field, and any other
		/// value loads the text content of the stored file itself.
		/// </summary>
		public static void Edit(string ClassName, int FileId, int Type)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将Edit.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Edit.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FileId$", FileId.ToString());

			DbFile dbFile = SqlDbFile.Detail(FileId);
			if (dbFile != null)
			{
				sb.Replace("$Name$", HttpUtility.HtmlEncode(dbFile.Name));
				if (Type == 0)
				{
					sb.Replace("$Remark$", dbFile.Remark);
				}
				else
				{
					// The stored file is located from StoragePath and Filename and read whole with
					// Encoding.Default. If the file is missing or unreadable, ReadAllText throws,
					// and because Response.Write comes last nothing of this page is written.
					string FullName = SFile.GetPhysicalPath(dbFile.StoragePath, dbFile.Filename);
					string Remark = File.ReadAllText(FullName, Encoding.Default);
					sb.Replace("$Remark$", Remark);
				}
				// The attribute fields are built from the file's own ClassId and this file's
				// current values, not from any class chosen by the caller.
				sb.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, dbFile.ClassId, ClassName, false));
			}
			else
			{
				sb.Replace("$Name$", "");
				sb.Replace("$Remark$", "");
				sb.Replace("$Attributes$", "");
			}

			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}

		/// <summary>
		/// Lists every owner entry for the file with its permissions. Each row's R[TdCss] depends
		/// on the viewer's owner type and on the row's Lock column.
		/// </summary>
		public static void Popem(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将Popem.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Popem.htm";
			TemplateRepeater TL = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1.0));

			SDataSet s_List = SqlDbPopem.List(FileId, 3);
			DbFile dbFile = SqlDbFile.Detail(FileId);
			TL.Header.Replace("$Local$", Current.Path);
			TL.Header.Replace("$Name$", (dbFile == null ? "" : HttpUtility.HtmlEncode(dbFile.Name)));
			TL.Header.Replace("$FileId$", FileId.ToString());
			TL.Header.Replace("$Result$", Control.Result());
			HttpContext.Current.Response.Write(TL.Header.ToString());

			for (int i = 0; i < s_List.RowCount; i++)
			{
				//循环输出Item
				StringBuilder sb = new StringBuilder(TL.Item.ToString());
				sb.Replace("$Local$", Current.Path);
				//系统管理员不禁用，其他用户遇到锁定行则禁用
				sb.Replace("R[TdCss]", (dbTicket.Type == (int)DbOwner.Manager ? "normal" : (s_List.GetInt(i, "Lock") > 0 ? "disabled" : "normal")));
				// The column loop runs after R[TdCss] has been filled, so a column named TdCss
				// cannot override it.
				for (int j = 0; j < s_List.Tables[0].Columns.Count; j++)
				{
					sb.Replace("R[" + s_List.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(s_List.GetString(i, s_List.Tables[0].Columns[j].ColumnName)));
				}
				HttpContext.Current.Response.Write(sb.ToString());
			}

			TL.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}
		/// <summary>
		/// Writes the add-owner form with only the path and the file id filled in.
		/// </summary>
		public static void PopemAdd(string ClassName, int FileId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将PopemAdd.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\PopemAdd.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FileId$", FileId.ToString());
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
		/// <summary>
		/// Fills the permission form for one owner entry, looked up by owner id and owner type on
		/// this file. Each flag is written as "1" or "0". With no entry, the ids become "0" and the
		/// names and flags become empty strings, so a missing entry renders differently from an
		/// entry with every flag off.
		/// </summary>
		public static void PopemEdit(string ClassName, int FileId, int OwnerId, int OwnerType)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将PopemEdit.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\PopemEdit.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FileId$", FileId.ToString());

			DbPopem dbPopem = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, 3);
			if (dbPopem != null)
			{
				sb.Replace("$OwnerId$", dbPopem.OwnerId.ToString());
				sb.Replace("$OwnerType$", dbPopem.OwnerType.ToString());
				sb.Replace("$OwnerName$", HttpUtility.HtmlEncode(dbPopem.OwnerName));
				sb.Replace("$OwnerTypeName$", dbPopem.OwnerTypeName);
				sb.Replace("$PopemCreate$", dbPopem.PopemCreate ? "1" : "0");
				sb.Replace("$PopemWrite$", dbPopem.PopemWrite ? "1" : "0");
				sb.Replace("$PopemEdit$", dbPopem.PopemEdit ? "1" : "0");
				sb.Replace("$PopemRead$", dbPopem.PopemRead ? "1" : "0");
				sb.Replace("$PopemDownload$", dbPopem.PopemDownload ? "1" : "0");
			}
			else
			{
				sb.Replace("$OwnerId$", "0");
				sb.Replace("$OwnerType$", "0");
				sb.Replace("$OwnerName$", "");
				sb.Replace("$OwnerTypeName$", "");
				sb.Replace("$PopemCreate$", string.Empty);
				sb.Replace("$PopemWrite$", string.Empty);
				sb.Replace("$PopemEdit$", string.Empty);
				sb.Replace("$PopemRead$", string.Empty);
				sb.Replace("$PopemDownload$", string.Empty);
			}
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
		/// <summary>
		/// Batch form for several files of one class. FilesId is echoed back HTML-encoded for the
		/// form to post again. The attribute fields are built for file 0, so they carry no file's
		/// current values, and true leaves the special attributes out.
		/// </summary>
		public static void SetAttributes(string ClassName, string FilesId, int ClassId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将SetAttributes.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\SetAttributes.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$FilesId$", HttpUtility.HtmlEncode(FilesId));
			sb.Replace("$Attributes$", Process.Class.GetEditAttributes(0, ClassId, ClassName, true));
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}

		/// <summary>
		/// Writes a folder picker. With StorageId 0 or below it lists the user's storages.
		/// Otherwise it writes an up row, then the folders under FolderId in that storage. Every
		/// row uses the same Item pattern and fills R[Icon], R[StorageId], R[FolderId] and the
		/// access-based R[Disabled] and R[Css].
		/// </summary>
		public static void FolderQuery(string ClassName, int ClassId, int StorageId, int FolderId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将FolderQuery.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\FolderQuery.htm";
			TemplateRepeater TL = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1.0));

			TL.Header.Replace("$Local$", Current.Path);
			TL.Header.Replace("$ClassId$", ClassId.ToString());
			HttpContext.Current.Response.Write(TL.Header.ToString());

			//不是最后路劲
			if (StorageId > 0)
			{
				// The folder is looked up only to find the parent for the up row. If it is not
				// found, the up row points at folder 0.
				DbFolder dbFolder = SqlDbFolder.Detail(FolderId);
				StringBuilder sb = new StringBuilder(TL.Item.ToString());
				sb.Replace("$Local$", Current.Path);
				sb.Replace("R[Icon]", "Template/Image/tree_folder_up.gif");
				sb.Replace("R[ClassId]", ClassId.ToString());
				// Inside a folder, the up row stays in the same storage and moves to the folder's
				// ParentId. At a storage root, where FolderId is 0 or below, both ids become 0,
				// which leads back to the storage list. For StorageId 2 and FolderId 7 with
				// ParentId 3, the row points at 2 and 3; for StorageId 2 and FolderId 0, it points
				// at 0 and 0.
				sb.Replace("R[StorageId]", (FolderId > 0 ? StorageId.ToString() : "0"));
				sb.Replace("R[FolderId]", (FolderId > 0 ? (dbFolder == null ? "0" : dbFolder.ParentId.ToString()) : "0"));
				sb.Replace("R[Name]", "返回上级目录");
				sb.Replace("R[OwnerName]", "");
				// The up row always hides its action with display:none and is always styled
				// normal.
				sb.Replace("R[Disabled]", "style=\"display:none;\"");
				sb.Replace("R[Css]", "normal");
				HttpContext.Current.Response.Write(sb.ToString());

				// Lists the current user's folders in this storage under FolderId, sorted by Name
				// ascending.
				SDataSet s_List = SqlDbFolder.List(dbTicket.UserId, 0, string.Empty, StorageId, FolderId, 1, "Name Asc");
				for (int i = 0; i < s_List.RowCount; i++)
				{
					StringBuilder sb1 = new StringBuilder(TL.Item.ToString());
					sb1.Replace("$Local$", Current.Path);
					sb1.Replace("R[Icon]", "Template/Image/tree_folder_close.gif");
					sb1.Replace("R[ClassId]", ClassId.ToString());
					sb1.Replace("R[StorageId]", s_List.GetString(i, "StorageId"));
					sb1.Replace("R[FolderId]", s_List.GetString(i, "FolderId"));
					sb1.Replace("R[Name]", HttpUtility.HtmlEncode(s_List.GetString(i, "Name")));
					sb1.Replace("R[OwnerName]", HttpUtility.HtmlEncode(s_List.GetString(i, "OwnerName")));
					// Write access alone decides whether the row's action is enabled, and read
					// access alone decides its style. A row with CanRead 1 and CanWrite 0
					// therefore looks normal but has its action disabled.
					sb1.Replace("R[Disabled]", s_List.GetInt(i, "CanWrite") > 0 ? "" : "disabled");
					sb1.Replace("R[Css]", s_List.GetInt(i, "CanRead") > 0 ? "normal" : "disabled");
					HttpContext.Current.Response.Write(sb1.ToString());
				}
			}
			else
			{
				// Each storage row carries FolderId 0, so the next call made with that StorageId
				// takes the branch above at the storage's root.
				SDataSet s_List = SqlDbStorage.List(dbTicket.UserId);
				for (int i = 0; i < s_List.RowCount; i++)
				{
					StringBuilder sb1 = new StringBuilder(TL.Item.ToString());
					sb1.Replace("$Local$", Current.Path);
					sb1.Replace("R[Icon]", "Template/Image/tree_storage.gif");
					sb1.Replace("R[ClassId]", ClassId.ToString());
					sb1.Replace("R[StorageId]", s_List.GetString(i, "StorageId"));
					sb1.Replace("R[FolderId]", "0");
					sb1.Replace("R[Name]", HttpUtility.HtmlEncode(s_List.GetString(i, "Name")));
					sb1.Replace("R[OwnerName]", HttpUtility.HtmlEncode(s_List.GetString(i, "OwnerName")));
					sb1.Replace("R[Disabled]", s_List.GetInt(i, "CanWrite") > 0 ? "" : "disabled");
					sb1.Replace("R[Css]", s_List.GetInt(i, "CanRead") > 0 ? "normal" : "disabled");
					HttpContext.Current.Response.Write(sb1.ToString());
				}
			}

			// The footer is written after either branch, so an empty folder or storage list still
			// produces a complete Header and Footer.
			TL.Footer.Replace("$Local$", Current.Path);
			HttpContext.Current.Response.Write(TL.Footer.ToString());
			#endregion
		}

		/// <summary>
		/// Writes the upload form for a class at the chosen storage and folder. It echoes the three
		/// ids and adds the input fields from GetInputAttributes for this class.
		/// </summary>
		public static void Post(string ClassName, int ClassId, int StorageId, int FolderId)
		{
			DbTicket dbTicket = Process.User.GetTicket(false);

			#region 将Post.htm模板当作文件路劲输出
			string FilePath = Current.PhysicalPath + "Template\\" + ClassName + "\\Post.htm";
			string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1.0));

			StringBuilder sb = new StringBuilder(Template);
			sb.Replace("$Local$", Current.Path);
			sb.Replace("$ClassId$", ClassId.ToString());
			sb.Replace("$StorageId$", StorageId.ToString());
			sb.Replace("$FolderId$", FolderId.ToString());
			sb.Replace("$Attributes$", Process.Class.GetInputAttributes(ClassId, ClassName, true));
			#endregion

			HttpContext.Current.Response.Write(sb.ToString());
		}
	}
}
