/*
 * Renders the board pages. Each method loads its own HTML template from the site's Template\Board
 * folder through WebCache, replaces $Token$ placeholders and R[Column] row placeholders with
 * request or database values, and writes the result straight to the current HTTP response. List
 * pages use templates split into header, item and footer parts. Each part is written as soon as it
 * is filled, so the page order follows the loop order. Every method except Meta fetches the user
 * ticket first. Detail also reads the stored file body from disk and logs the read.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Web;

using Belsalia;
using Belsalia.Util;

using Belsalia.IO;
using Belsalia.Data;

using Belsalia.Component;

using Belsalia.Handler;

using Process;

namespace Partial
{
    public class Board
    {
        /// <summary>
        /// 页面元素
        /// </summary>
        public static void Meta(string Title)
        {
            string FilePath = Current.PhysicalPath + "Template\\Board\\Meta.htm";

            // The expiry handed to the cache is an absolute time one hour after this request.
            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            // Builds the title as "Title - SiteName", or just the site name when
            // Base.IsNull(Title) holds. For example, "Files" with site name "Docs" gives "Files -
            // Docs". The title is inserted without HTML encoding.
            sbTemplate.Replace("$Title$", (Base.IsNull(Title) ? "" : Title + " - ") + Setting.Name);

            sbTemplate.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }

        /// <summary>
        /// 默认页面
        /// </summary>
        /// <param name="ClassId">栏目编号</param>
        public static void Default(int ClassId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\Default.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Local$", Current.Path);

            sbTemplate.Replace("$ClassId$", ClassId.ToString());

            // Users whose ticket lacks SetConfig still get the add control, but it is hidden with
            // an inline style.
            sbTemplate.Replace("$AddDisplay$", t.SetConfig ? "" : "style=\"display:none;\"");

            // The file list markup comes from _File.GetFileList, filtered to the "Board" section
            // and this ClassId, with arguments 1 and 10 and ordering "Last Desc".
            sbTemplate.Replace("$Files$", _File.GetFileList(null, null, "Board", ClassId, null, null, 0, 0, 1, 10, "Last Desc"));

            HttpContext.Current.Response.Write(sbTemplate.ToString());

            // Stores this page's URL under the return session key so a later page can send the
            // user back here. It runs only after the page has been written without an exception.
            Current.Session("EasyFRMS_Return", Current.Url);
        }

        /// <summary>
        /// 选择属性
        /// </summary>
        /// <param name="ClassId">栏目编号</param>
        public static void SelectAttributes(int ClassId)
        {
            DbTicket t = User.GetTicket(false);

            // One row per attribute group of the class. Each group writes its Alternating block
            // and then one Item block per child attribute.
            SDataSet dt = SqlDbAttribute.List(ClassId);

            string FilePath = Current.PhysicalPath + "Template\\Board\\SelectAttributes.htm";

            TemplateDataList Template = WebCache.GetTemplateDataList(FilePath, DateTime.Now.AddHours(1));

            // The header is edited in place on the object returned by the cache. The item blocks
            // below are instead copied into fresh builders.
            Template.Header.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(Template.Header.ToString());

            for (int i = 0; i < dt.RowCount; i++)
            {
                //输出指定AttributeId行
                SDataSet child_dt = SqlDbAttribute.GetItems(null, dt.GetInt(i, "AttributeId"), 1, 50, "Vouch Desc, Name Asc");

                // A new builder per row keeps one row's replacements from leaking into the next
                // row or into the shared Alternating text.
                StringBuilder sbCategory = new StringBuilder(Template.Alternating.ToString());

                sbCategory.Replace("$Local$", Current.Path);

                for (int j = 0; j < dt.Tables[0].Columns.Count; j++)
                {
                    // Every column of the group row fills its R[ColumnName] token with
                    // HTML-encoded text. Tokens with no matching column are left as written.
                    sbCategory.Replace("R[" + dt.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(dt.GetString(i, dt.Tables[0].Columns[j].ColumnName)));
                }

                HttpContext.Current.Response.Write(sbCategory.ToString());

                for (int j = 0; j < child_dt.RowCount; j++)
                {
                    StringBuilder sbAttribute = new StringBuilder(Template.Item.ToString());

                    sbAttribute.Replace("$Local$", Current.Path);

                    for (int k = 0; k < child_dt.Tables[0].Columns.Count; k++)
                    {
                        sbAttribute.Replace("R[" + child_dt.Tables[0].Columns[k].ColumnName + "]", HttpUtility.HtmlEncode(child_dt.GetString(j, child_dt.Tables[0].Columns[k].ColumnName)));
                    }

                    HttpContext.Current.Response.Write(sbAttribute.ToString());
                }
            }

            Template.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(Template.Footer.ToString());
        }

        /// <summary>
        /// 文件详细
        /// </summary>
        /// <param name="FileId">文件编号</param>
        public static void Detail(int FileId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\Detail.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            // When no file exists for FileId, every field is blanked and $FileId$ becomes "0", so
            // the page renders empty instead of failing.
            DbFile rInfo = SqlDbFile.Detail(FileId);

            sbTemplate.Replace("$Local$", Current.Path);

            if (rInfo == null)
            {
                sbTemplate.Replace("$FileId$", "0");

                sbTemplate.Replace("$Name$", "");

                sbTemplate.Replace("$Remark$", "");

                sbTemplate.Replace("$OwnerId$", "");

                sbTemplate.Replace("$OwnerName$", "");

                sbTemplate.Replace("$Last$", "");

                sbTemplate.Replace("$Attributes$", "");
            }
            else
            {
                // Reads the file's body from its storage location as text in the system default
                // encoding. A missing or unreadable file throws here and nothing is written.
                string curPath = SFile.GetPhysicalPath(rInfo.StoragePath, rInfo.Filename);

                string Remark = File.ReadAllText(curPath, Encoding.Default);

                // Logs a read entry with the user, client address and file id before the page is
                // built. A failure after this point still leaves the log entry.
                Process.Log.Append(rInfo.Name, "浏览文件（" + rInfo.Name + "）", t.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);

                sbTemplate.Replace("$FileId$", FileId.ToString());

                sbTemplate.Replace("$Name$", HttpUtility.HtmlEncode(rInfo.Name));

                // The body goes through Base.ToHTML for display. Edit instead HTML-encodes the raw
                // text so it can sit in a form field.
                sbTemplate.Replace("$Remark$", Belsalia.Base.ToHTML(Remark));

                sbTemplate.Replace("$OwnerId$", rInfo.OwnerId.ToString());

                sbTemplate.Replace("$OwnerName$", HttpUtility.HtmlEncode(rInfo.OwnerName));

                sbTemplate.Replace("$Last$", rInfo.Last.ToString());

                sbTemplate.Replace("$Attributes$", Process.Class.GetDetailAttributes(FileId, rInfo.ClassId, "Board"));
            }

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }

        /// <summary>
        /// 文件正文
        /// </summary>
        /// <param name="FileId">文件编号</param>
        public static void Edit(int FileId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\Edit.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Local$", Current.Path);

            // $FileId$ keeps the requested id even when the file is not found, unlike Detail,
            // which writes "0".
            sbTemplate.Replace("$FileId$", FileId.ToString());

            DbFile rInfo = SqlDbFile.Detail(FileId);

            if (rInfo == null)
            {
                sbTemplate.Replace("$Name$", "");

                sbTemplate.Replace("$Remark$", "");

                sbTemplate.Replace("$Attributes$", "");
            }
            else
            {
                string curPath = SFile.GetPhysicalPath(rInfo.StoragePath, rInfo.Filename);

                string Remark = File.ReadAllText(curPath, Encoding.Default);

                sbTemplate.Replace("$Name$", HttpUtility.HtmlEncode(rInfo.Name));

                // The raw body is HTML-encoded so markup in the file stays literal text inside the
                // edit form.
                sbTemplate.Replace("$Remark$", HttpUtility.HtmlEncode(Remark));

                sbTemplate.Replace("$Attributes$", Process.Class.GetEditAttributes(FileId, rInfo.ClassId, "Board", false));
            }

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }


        /// <summary>
        /// 界面许可
        /// </summary>
        /// <param name="FileId">文件编号</param>
        public static void Popem(int FileId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\Popem.htm";

            TemplateRepeater Template = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1));

            Template.Header.Replace("$Local$", Current.Path);

            // Permission rows for the file, requested with the same argument 3 that PopemEdit
            // passes to SqlDbPopem.Detail.
            SDataSet ds = SqlDbPopem.List(FileId, 3);

            DbFile rInfo = SqlDbFile.Detail(FileId);

            // A missing file leaves the header name empty, but the permission rows are still
            // listed.
            Template.Header.Replace("$Name$", rInfo == null ? "" : HttpUtility.HtmlEncode(rInfo.Name));

            Template.Header.Replace("$FileId$", FileId.ToString());

            Template.Header.Replace("$Result$", Control.Result());

            HttpContext.Current.Response.Write(Template.Header.ToString());

            for (int i = 0; i < ds.RowCount; i++)
            {
                StringBuilder sbTemplate = new StringBuilder(Template.Item.ToString());

                sbTemplate.Replace("$Local$", Current.Path);

                // R[TdCss] is filled before the column loop, so a column with that name cannot
                // override it. Managers always get "normal". Other users get "disabled" when Lock
                // is above 0, so Lock 1 for a non-manager gives "disabled".
                sbTemplate.Replace("R[TdCss]", t.Type == (int)DbOwner.Manager ? "normal" : ds.GetInt(i, "Lock") > 0 ? "disabled" : "normal");

                for (int j = 0; j < ds.Tables[0].Columns.Count; j++)
                {
                    // Remaining R[Column] tokens take each column's HTML-encoded value for this
                    // row.
                    sbTemplate.Replace("R[" + ds.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(ds.GetString(i, ds.Tables[0].Columns[j].ColumnName)));
                }

                HttpContext.Current.Response.Write(sbTemplate.ToString());
            }

            Template.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(Template.Footer.ToString());
        }


        /// <summary>
        /// 添加许可
        /// </summary>
        /// <param name="FileId">文件编号</param>
        public static void PopemAdd(int FileId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\PopemAdd.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Local$", Current.Path);

            sbTemplate.Replace("$FileId$", FileId.ToString());

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }

        /// <summary>
        /// 编辑许可
        /// </summary>
        /// <param name="FileId">文件编号</param>
        public static void PopemEdit(int FileId, int OwnerId, int OwnerType)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\PopemEdit.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Local$", Current.Path);

            sbTemplate.Replace("$FileId$", FileId.ToString());

            // Looks up the single permission entry for this owner id, owner type and file.
            DbPopem pInfo = SqlDbPopem.Detail(OwnerId, OwnerType, FileId, 3);

            // With no entry, ids become "0" and the permission flags become empty strings instead
            // of "0".
            if (pInfo == null)
            {
                sbTemplate.Replace("$OwnerId$", "0");

                sbTemplate.Replace("$OwnerType$", "0");

                sbTemplate.Replace("$OwnerName$", "");

                sbTemplate.Replace("$OwnerTypeName$", "");

                sbTemplate.Replace("$PopemCreate$", String.Empty);

                sbTemplate.Replace("$PopemWrite$", String.Empty);

                sbTemplate.Replace("$PopemEdit$", String.Empty);

                sbTemplate.Replace("$PopemRead$", String.Empty);

                sbTemplate.Replace("$PopemDownload$", String.Empty);
            }
            else
            {
                sbTemplate.Replace("$OwnerId$", pInfo.OwnerId.ToString());

                sbTemplate.Replace("$OwnerType$", pInfo.OwnerType.ToString());

                sbTemplate.Replace("$OwnerName$", HttpUtility.HtmlEncode(pInfo.OwnerName));

                sbTemplate.Replace("$OwnerTypeName$", HttpUtility.HtmlEncode(pInfo.OwnerTypeName));

                // Each permission flag is rendered as "1" or "0".
                sbTemplate.Replace("$PopemCreate$", pInfo.PopemCreate ? "1" : "0");

                sbTemplate.Replace("$PopemWrite$", pInfo.PopemWrite ? "1" : "0");

                sbTemplate.Replace("$PopemEdit$", pInfo.PopemEdit ? "1" : "0");

                sbTemplate.Replace("$PopemRead$", pInfo.PopemRead ? "1" : "0");

                sbTemplate.Replace("$PopemDownload$", pInfo.PopemDownload ? "1" : "0");
            }

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }

        /// <summary>
        /// 查询文件夹
        /// </summary>
        /// <param name="ClassId">栏目编号</param>
        /// <param name="StorageId">存储区编号</param>
        /// <param name="FolderId">文件夹编号</param>
        public static void FolderQuery(int ClassId, int StorageId, int FolderId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\FolderQuery.htm";

            TemplateRepeater Template = WebCache.GetTemplateRepeater(FilePath, DateTime.Now.AddHours(1));

            Template.Header.Replace("$Local$", Current.Path);

            Template.Header.Replace("$ClassId$", ClassId.ToString());

            HttpContext.Current.Response.Write(Template.Header.ToString());

            // A positive StorageId means browsing inside a storage: an "up" row comes first, then
            // the folders. Otherwise the storages themselves are listed.
            if (StorageId > 0)
            {
                // The folder record is fetched even for FolderId 0, but it is only read when
                // FolderId is positive.
                DbFolder fInfo = SqlDbFolder.Detail(FolderId);

                StringBuilder sbTemplate = new StringBuilder(Template.Item.ToString());

                sbTemplate.Replace("$Local$", Current.Path);

                sbTemplate.Replace("R[Icon]", "Template/Image/tree_folder_up.gif");

                sbTemplate.Replace("R[ClassId]", ClassId.ToString());

                // The up row targets the parent level. Storage 5 with folder 12, whose ParentId is
                // 7, gives StorageId 5 and FolderId 7. Storage 5 with folder 0 gives 0 and 0,
                // which returns to the storage list. A folder record that is not found gives
                // folder 0, the storage root.
                sbTemplate.Replace("R[StorageId]", FolderId > 0 ? StorageId.ToString() : "0");

                sbTemplate.Replace("R[FolderId]", FolderId > 0 ? (fInfo == null ? "0" : fInfo.ParentId.ToString()) : "0");

                sbTemplate.Replace("R[Name]", "返回上级目录");

                sbTemplate.Replace("R[OwnerName]", "");

                // The up row hides whatever the R[Disabled] slot holds and is always styled as
                // readable.
                sbTemplate.Replace("R[Disabled]", "style=\"display:none;\"");

                sbTemplate.Replace("R[Css]", "normal");

                HttpContext.Current.Response.Write(sbTemplate.ToString());

                // Folders are listed for this user directly under StorageId and FolderId, ordered
                // by name.
                SDataSet ds = SqlDbFolder.List(t.UserId, 0, String.Empty, StorageId, FolderId, 1, "Name Asc");

                for (int i = 0; i < ds.RowCount; i++)
                {
                    StringBuilder sbFolder = new StringBuilder(Template.Item.ToString());

                    sbFolder.Replace("$Local$", Current.Path);

                    sbFolder.Replace("R[Icon]", "Template/Image/tree_folder_close.gif");

                    sbFolder.Replace("R[ClassId]", ClassId.ToString());

                    sbFolder.Replace("R[StorageId]", ds.GetString(i, "StorageId"));

                    sbFolder.Replace("R[FolderId]", ds.GetString(i, "FolderId"));

                    sbFolder.Replace("R[Name]", HttpUtility.HtmlEncode(ds.GetString(i, "Name")));

                    sbFolder.Replace("R[OwnerName]", HttpUtility.HtmlEncode(ds.GetString(i, "OwnerName")));

                    // A folder the user cannot write to gets "disabled" in R[Disabled]. One the
                    // user cannot read gets the "disabled" CSS class.
                    sbFolder.Replace("R[Disabled]", ds.GetInt(i, "CanWrite") > 0 ? "" : "disabled");

                    sbFolder.Replace("R[Css]", ds.GetInt(i, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(sbFolder.ToString());
                }
            }
            else
            {
                // Storages available to the user. Each storage links with FolderId 0, its root.
                SDataSet ds = SqlDbStorage.List(t.UserId);

                for (int i = 0; i < ds.RowCount; i++)
                {
                    StringBuilder sbStorage = new StringBuilder(Template.Item.ToString());

                    sbStorage.Replace("$Local$", Current.Path);

                    sbStorage.Replace("R[Icon]", "Template/Image/tree_storage.gif");

                    sbStorage.Replace("R[ClassId]", ClassId.ToString());

                    sbStorage.Replace("R[StorageId]", ds.GetString(i, "StorageId"));

                    sbStorage.Replace("R[FolderId]", "0");

                    sbStorage.Replace("R[Name]", HttpUtility.HtmlEncode(ds.GetString(i, "Name")));

                    sbStorage.Replace("R[OwnerName]", HttpUtility.HtmlEncode(ds.GetString(i, "OwnerName")));

                    // Same write and read flag mapping as the folder rows above.
                    sbStorage.Replace("R[Disabled]", ds.GetInt(i, "CanWrite") > 0 ? "" : "disabled");

                    sbStorage.Replace("R[Css]", ds.GetInt(i, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(sbStorage.ToString());
                }
            }

            Template.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(Template.Footer.ToString());
        }

        /// <summary>
        /// 发表文件
        /// </summary>
        /// <param name="ClassId">栏目编号</param>
        /// <param name="StorageId">存储区编号</param>
        /// <param name="FolderId">文件夹编号</param>
        public static void Post(int ClassId, int StorageId, int FolderId)
        {
            DbTicket t = User.GetTicket(false);

            string FilePath = Current.PhysicalPath + "Template\\Board\\Post.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Local$", Current.Path);

            sbTemplate.Replace("$ClassId$", ClassId.ToString());

            sbTemplate.Replace("$StorageId$", StorageId.ToString());

            sbTemplate.Replace("$FolderId$", FolderId.ToString());

            // The attribute input markup for this class comes from
            // Process.Class.GetInputAttributes with the "Board" section and true.
            sbTemplate.Replace("$Attributes$", Process.Class.GetInputAttributes(ClassId, "Board", true));

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }
    }
}
