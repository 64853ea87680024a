/*
 * Renders a paged, permission-aware HTML list of files from a template and performs every change
 * to a file record: writing text content, uploading, replacing content, editing details and tags,
 * rotating, moving, copying, deleting, commenting and voting. Each changing method looks up its
 * records through the SqlDb* classes and, when the stored size can change, checks the user's and
 * the storage device's capacity first. It then lets Fileing do the disk work, saves the record
 * with SqlDbFile and appends a Log entry. After a replace, rotate or delete, the old physical
 * files are removed only when no remaining record still uses that stored file name, because
 * several records can point at one physical file. DoMove and DoCopy call DoDelete to clear a
 * same-named target they overwrite, and DoMove calls it again to drop the source record. Outcomes
 * are returned as ResultData, where Result 0 is the success path and other values come with a
 * message.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using Belsalia;
using Belsalia.IO;
using Belsalia.Data;
using Belsalia.Handler;
using Belsalia.Extand;
using Belsalia.Component;

namespace Process
{
    /// <summary>
    /// Has no fields. The methods share state only through the database, the files on disk and the
    /// request context they read from Current and User.
    /// </summary>
    public class _File
    {
        /// <summary>
        /// Builds one page of the file list as HTML. The template's header is filled once, its item
        /// section once per returned row, and its footer once with the pager. Row permissions come
        /// from the query, which is run for the current ticket's user, so what each row shows
        /// depends on who is asking.
        /// </summary>
        public static string GetFileList(string Key, string Tags, string ClassName, int ClassId, string StartDate, string EndDate, int DateField, int JustOwner, int PageId, int PageSize, string Order)
        {
            // Loaded before the query. The Name of each attribute of this class becomes an
            // R[Tag_Name] placeholder that is filled for every row below.
            SDataSet attributes = SqlDbAttribute.List(ClassId);

            // The ticket's UserId is always passed so the list can carry per-row CanRead, CanEdit
            // and CanDownload values. When JustOwner is greater than 0, the same id is also passed
            // as the owner argument; otherwise 0 is passed there.
            DbTicket Ticket = User.GetTicket(false);
            SDataSet db = SqlDbFile.List(Key, ClassId, Tags, Ticket.UserId, (JustOwner > 0) ? Ticket.UserId : 0, null, 0, -1, 0, 1, StartDate, EndDate, DateField, PageId, PageSize, Order);

            StringBuilder sb = new StringBuilder();

            // ClassName picks the template folder. For example, "Photo" gives
            // <site>\Template\Photo\Files.htm.
            String Template = Current.PhysicalPath + "Template\\" + ClassName + "\\Files.htm";
            // The template path is normalised and must still start with the Template root. A
            // ClassName that climbs out of that root, such as one containing "..\", makes the
            // method throw ArgumentException before any template is loaded.
            string TemplateRoot = System.IO.Path.GetFullPath(Current.PhysicalPath + "Template\\");
            if (!System.IO.Path.GetFullPath(Template).StartsWith(TemplateRoot, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("ClassName");
            // The parsed template comes from WebCache with an expiry one hour from now, so edits
            // to the template file may not show until that entry is reloaded.
            TemplateRepeater tpr = WebCache.GetTemplateRepeater(Template, DateTime.Now.AddHours(1));

            // $Local$ becomes the site path, so relative links in the header resolve the same way
            // on any page depth. $ClassId$ lets the header's script know which class is listed.
            tpr.Header.Replace("$Local$", Current.Path);
            tpr.Header.Replace("$ClassId$", ClassId.ToString());
            sb.Append(tpr.Header.ToString());

            // RowCount is the number of rows on this page, not the total. With no rows, the result
            // is just the header followed by the footer.
            for (int i = 0; i < db.RowCount; i++)
            {
                int CanRead = db.GetInt(i, "CanRead");
                int CanEdit = db.GetInt(i, "CanEdit");
                int CanDownload = db.GetInt(i, "CanDownload");
                // Each row works on a fresh copy of the item text, so the replacements for one row
                // never leak into the next.
                StringBuilder isb = new StringBuilder(tpr.Item.ToString());

                isb.Replace("$Local$", Current.Path);

                // Every R[Do...] action placeholder becomes either a link in 『』 brackets or an
                // empty string. Open and download need CanDownload > 0; browse-folder and send
                // need CanRead > 0; edit, both rotations and delete need CanEdit > 0. For example,
                // FileId 42 with extension "jpg" opens Reader.ashx?FP/42/file.jpg in a new window.
                isb.Replace("R[DoOpen]", (CanDownload > 0) ? "『<a href=\"" + Current.Path + "Main/Handler/Reader.ashx?FP/" + db.GetInt(i, "FileId") + "/file." + db.GetString(i, "Extension") + "\" title=\"打开\" target=\"_blank\">打开</a>』" : "");
                // The browse link points at the folder holding the file, using its StorageId and
                // FolderId, not at the file itself.
                isb.Replace("R[DoFolder]", (CanRead > 0) ? "『<a href=\"" + Current.Path + "Main/Broswer/Default.aspx?StorageId=" + db.GetInt(i, "StorageId") + "&FolderId=" + db.GetInt(i, "FolderId") + "\" title=\"浏览所在目录\" target=\"_blank\">浏览</a>』" : "");
                // The edit, rotate and delete links call client-side __LISTVIEW functions with the
                // FileId. The rotate links quote the id as a string, while edit and delete pass it
                // as a number.
                isb.Replace("R[DoEdit]", (CanEdit > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemEdit(" + db.GetInt(i, "FileId") + ");\" title=\"编辑\">编辑</a>』" : "");
                isb.Replace("R[DoTurnLeft]", (CanEdit > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemTurnLeft('" + db.GetInt(i, "FileId") + "');\" title=\"左旋\">左旋</a>』" : "");
                isb.Replace("R[DoTurnRight]", (CanEdit > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemTurnRight('" + db.GetInt(i, "FileId") + "');\" title=\"右旋\">右旋</a>』" : "");
                isb.Replace("R[DoDelete]", (CanEdit > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemDelete(" + db.GetInt(i, "FileId") + ");\" title=\"删除\">删除</a>』" : "");

                // The send and download actions also go through __LISTVIEW handlers, not direct
                // links. Send is gated on CanRead, download on CanDownload.
                isb.Replace("R[DoSend]", (CanRead > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemSend('" + db.GetInt(i, "FileId") + "');\" title=\"发送\">发送</a>』" : "");
                isb.Replace("R[DoDownload]", (CanDownload > 0) ? "『<a href=\"javascript:__LISTVIEW.ItemDownload('" + db.GetInt(i, "FileId") + "');\" title=\"下载\">下载</a>』" : "");

                // A row the user cannot read gets "disabled" in R[CanSelected] and R[Css], so its
                // checkbox and styling mark it as unselectable.
                isb.Replace("R[CanSelected]", (CanRead > 0) ? "" : "disabled");
                // Thumbnail choice for a readable row: a stored Thumb if there is one, otherwise
                // the large icon for the extension (for example
                // "Template/Image/ExtensionBig/pdf.gif"). Unreadable rows always get the stop
                // icon.
                isb.Replace("R[ThumbUrl]", (CanRead > 0) ? Base.IsNull(db.GetString(i, "Thumb")) ? "Template/Image/ExtensionBig/" + db.GetString(i, "Extension") + ".gif" : db.GetString(i, "Thumb") : "Template/Image/icon_thumb_stop.gif");
                // The remark is cut to 255 by Base.SubString and then HTML-encoded. Unreadable
                // rows show a fixed "no permission" text instead.
                isb.Replace("R[SubRemark]", (CanRead > 0) ? HttpUtility.HtmlEncode(Base.SubString(db.GetString(i, "Remark"), 255)) : "无权查看");
                isb.Replace("R[Css]", (CanRead > 0) ? "item" : "disabled");
                // The raw byte Length is turned into a readable size string by Base.ToSize.
                isb.Replace("R[LengthName]", Base.ToSize(db.GetLong(i, "Length")));

                // A generic pass fills R[ColumnName] for every column with its HTML-encoded value.
                // It runs after the computed placeholders, so a name handled above keeps its
                // computed value even if a column has the same name.
                for (int j = 0; j < db.Tables[0].Columns.Count; j++)
                    isb.Replace("R[" + db.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(db.GetString(i, db.Tables[0].Columns[j].ColumnName)));

                // The Tags cell is expected to hold an SHashTable keyed by attribute name. For
                // example, attribute "Author" fills R[Tag_Author] with hs's "Author" entry.
                if (db.Tables[0].Rows[i]["Tags"] != null)
                {
                    SHashTable hs = (SHashTable)db.Tables[0].Rows[i]["Tags"];
                    for (int j = 0; j < attributes.RowCount; j++)
                    {
                        isb.Replace("R[Tag_" + attributes.GetString(j, "Name") + "]", hs.GetString(attributes.GetString(j, "Name")));
                    }
                }

                sb.Append(isb.ToString());
            }

            tpr.Footer.Replace("$Local$", Current.Path);
            // $Pages$ becomes an Ajax pager. db.GetPages supplies the page count for this PageId
            // and PageSize, and each page link runs __LISTVIEW.Repaint with its page number put in
            // place of {0}.
            tpr.Footer.Replace("$Pages$", Partial.Control.Pages(db.GetPages(PageId, PageSize), PageId, "__LISTVIEW.Repaint({0});", Partial.PageMode.Ajax));

            sb.Append(tpr.Footer.ToString());

            return sb.ToString();
        }
        /// <summary>
        /// Groups a file's tag rows by attribute name and joins several tags with commas. For
        /// example, rows (Color, red), (Color, blue), (Size, L) give {Color: "red,blue", Size:
        /// "L"}. A file with no tags gives an empty table.
        /// </summary>
        public static SHashTable GetTags(int FileId)
        {
            SHashTable hs = new SHashTable();
            SDataSet db = SqlDbFile.GetTags(FileId);
            for (int i = 0; i < db.RowCount; i++)
            {
                string key = db.GetString(i, "AttributeName");
                if (hs.ContainsKey(key))
                {
                    hs[key] = hs[key] + "," + db.GetString(i, "TagName");
                }
                else hs[key] = db.GetString(i, "TagName");
            }
            return hs;
        }
        /// <summary>
        /// Creates a new file from text content. The steps run in order: find the storage, check
        /// quotas, write the data through Fileing, insert the record, find its new id, store tags,
        /// then log. If the insert fails, the files just written are deleted.
        /// </summary>
        public static ResultData DoWrite(int StorageId, int FolderId, string Filename, string Extension, string Content, SHashTable Tags)
        {
            ResultData rst = new ResultData();

            DbStorage store = SqlDbStorage.Detail(StorageId);
            // Result 3 and a "storage missing" message when StorageId has no record. Nothing is
            // written in that case.
            if (store == null)
            {
                rst.Result = 3;
                rst.Message = "存储设备不存在或已删除";
                return rst;
            }

            // Quota source: a user with a record is checked against its own Used and Capacity.
            // When SqlDbUser.Detail returns null, the capacity comes from the level given by
            // SqlDbLevel.GetSpecial(1) and usage is summed by the caller's address. If that level
            // is also missing, both stay 0.
            int UserId = User.GetTicket(false).UserId;
            string UserAddress = Current.UserAddress;
            long UserUsed = 0, UserCapacity = 0;

            DbUser u = SqlDbUser.Detail(UserId, false);
            if (u == null)
            {
                DbLevel l = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                if (l != null)
                {
                    UserUsed = SqlDbUser.GetUsed(UserAddress);
                    UserCapacity = l.Capacity;
                }
            }
            else
            {
                UserUsed = u.Used;
                UserCapacity = u.Capacity;
            }
            // The user check only runs when a capacity is set, so a capacity of 0 never rejects.
            // For example, used 900 plus 150 new against capacity 1000 gives 1050, which returns
            // Result 10. The storage check below has no such guard, so a storage capacity of 0
            // rejects any non-empty content.
            if (UserCapacity > 0 && UserUsed + Content.Length > UserCapacity)
            {
                rst.Result = 10;
                rst.Message = "用户空间不足";
                return rst;
            }
            if (store.Used + Content.Length > store.Capacity)
            {
                rst.Result = 9;
                rst.Message = "存储设备空间不足";
                return rst;
            }

            // Source is set to 1. The replace, rotate and delete paths check for this value before
            // removing physical files. Topic and Vote start false here, unlike DoUpload.
            DbFile file = new DbFile();
            file.Name = Filename;
            file.OwnerId = UserId;
            file.OwnerIP = UserAddress;
            file.StorageId = StorageId;
            file.FolderId = FolderId;
            file.Source = 1;
            file.Topic = false;
            file.Vote = false;
            file.State = 1;
            file.First = DateTime.Now;

            // SaveWriteData writes the content under the storage path and fills file by ref. The
            // Filename, Preview and Thumb used by the insert and the cleanup below come from this
            // call.
            rst = Fileing.SaveWriteData(store.Path, Extension, Content, ref file);
            if (rst.Result == 0)
            {
                rst = SqlDbFile.Add(file);
                if (rst.Result == 0)
                {
                    // SqlDbFile.Add only returns a ResultData, so the new id is found again by
                    // name, storage, folder and owner. A result of 0 or less skips the tag step.
                    int fileid = SqlDbFile.GetId(file.Name, file.StorageId, file.FolderId, file.OwnerId);
                    if (Tags != null && fileid > 0)
                    {
                        // Tag keys must parse to a positive attribute id through Base.ToInt; other
                        // keys are skipped. Each value is split by Base.GetStrings, and every
                        // non-empty piece becomes its own SetTag row.
                        foreach (string key in Tags.Keys)
                        {
                            int attributeid = Base.ToInt(key);
                            if (attributeid > 0)
                            {
                                if (!Base.IsNull(Tags[key]))
                                {
                                    string[] tags = Base.GetStrings(Tags.GetString(key));
                                    for (int t = 0; t < tags.Length; t++)
                                    {
                                        if (!Base.IsNull(tags[t]))
                                            SqlDbFile.SetTag(fileid, attributeid, file.OwnerId, tags[t]);
                                    }
                                }
                            }
                        }
                    }
                    // The log entry is written whether or not any tags were stored. It uses the id
                    // found above, which may be 0 if the lookup failed.
                    Log.Append(Filename, "上传文件（" + Filename + "）", UserId, Current.UserAddress, fileid, 9, 1, 0);
                }
                else
                {
                    // Runs when the record could not be inserted, to remove the files
                    // SaveWriteData left behind. Filename and Preview are under the storage path,
                    // while Thumb is under the site's physical path.
                    Fileing.Delete(SFile.GetPhysicalPath(store.Path, file.Filename));
                    Fileing.Delete(SFile.GetPhysicalPath(store.Path, file.Preview));
                    Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, file.Thumb));
                }
            }

            return rst;
        }

        /// <summary>
        /// Same flow as DoWrite, but for a posted file. Sizes come from ContentLength, Topic and
        /// Vote start true, and attribute values taken from the upload are stored with SetSpecial
        /// instead of SetTag.
        /// </summary>
        public static ResultData DoUpload(int StorageId, int FolderId, string Filename, HttpPostedFile FileData)
        {
            // Starts empty and is filled by SaveUploadFile through ref. Its keys are read as
            // attribute ids once the record exists.
            SHashTable Data = new SHashTable();
            ResultData rst = new ResultData();

            DbStorage store = SqlDbStorage.Detail(StorageId);
            if (store == null)
            {
                rst.Result = 3;
                rst.Message = "存储设备不存在或已删除";
                return rst;
            }

            int UserId = User.GetTicket(false).UserId;
            string UserAddress = Current.UserAddress;
            long UserUsed = 0, UserCapacity = 0;

            DbUser u = SqlDbUser.Detail(UserId, false);
            if (u == null)
            {
                DbLevel l = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                if (l != null)
                {
                    UserUsed = SqlDbUser.GetUsed(UserAddress);
                    UserCapacity = l.Capacity;
                }
            }
            else
            {
                UserUsed = u.Used;
                UserCapacity = u.Capacity;
            }
            // Same quota rule as DoWrite, measured by the posted byte count. A user capacity of 0
            // skips the check, and the storage check always applies.
            if (UserCapacity > 0 && UserUsed + FileData.ContentLength > UserCapacity)
            {
                rst.Result = 10;
                rst.Message = "用户空间不足";
                return rst;
            }
            if (store.Used + FileData.ContentLength > store.Capacity)
            {
                rst.Result = 9;
                rst.Message = "存储设备空间不足";
                return rst;
            }

            DbFile file = new DbFile();
            file.Name = Filename;
            file.OwnerId = UserId;
            file.OwnerIP = UserAddress;
            file.StorageId = StorageId;
            file.FolderId = FolderId;
            file.Source = 1;
            file.Topic = true;
            file.Vote = true;
            file.State = 1;
            file.First = DateTime.Now;

            // On success, file holds the stored name, preview and thumb, and Data holds the
            // attribute values SaveUploadFile produced.
            rst = Fileing.SaveUploadFile(store.Path, FileData, ref file, ref Data);
            if (rst.Result == 0)
            {
                rst = SqlDbFile.Add(file);
                if (rst.Result == 0)
                {
                    int fileid = SqlDbFile.GetId(file.Name, file.StorageId, file.FolderId, file.OwnerId);
                    if (Data != null && fileid > 0)
                    {
                        foreach (string key in Data.Keys)
                        {
                            int attributeid = Base.ToInt(key);
                            if (attributeid > 0)
                            {
                                // One value per attribute, stored as given with no splitting,
                                // unlike the comma-style tag handling in DoWrite.
                                SqlDbFile.SetSpecial(fileid, attributeid, file.OwnerId, Data.GetString(key));
                            }
                        }
                    }
                    Log.Append(Filename, "上传文件（" + Filename + "）", UserId, Current.UserAddress, fileid, 9, 1, 0);
                }
                else
                {
                    // Insert failed, so the three files just saved are deleted the same way as in
                    // DoWrite.
                    Fileing.Delete(SFile.GetPhysicalPath(store.Path, file.Filename));
                    Fileing.Delete(SFile.GetPhysicalPath(store.Path, file.Preview));
                    Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, file.Thumb));
                }
            }

            return rst;
        }

        /// <summary>
        /// Replaces an existing file's content with text and renames it. Quotas are checked on the
        /// net change in size, the old physical files are dropped if nothing else uses them, and
        /// tags are rewritten from Tags.
        /// </summary>
        public static ResultData DoRewrite(int FileId, string Filename, string Content, SHashTable Tags)
        {
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            // Result 4 when the file record is missing, before any quota or storage work is done.
            if (file == null)
            {
                rst.Result = 4;
                rst.Message = "文件不存在或已删除";
                return rst;
            }

            int UserId = User.GetTicket(false).UserId;
            string UserAddress = Current.UserAddress;
            long UserUsed = 0, UserCapacity = 0;
            long StorageUsed = 0, StorageCapacity = 0;

            // The storage is the one the file already lives in; content is never moved between
            // storages here.
            DbStorage store = SqlDbStorage.Detail(file.StorageId);
            if (store != null)
            {
                StorageCapacity = store.Capacity;
                StorageUsed = store.Used;
            }
            else
            {
                rst.Result = 3;
                rst.Message = "存储设备不存在或已删除";
                return rst;
            }

            DbUser u = SqlDbUser.Detail(UserId, false);
            if (u == null)
            {
                DbLevel l = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                if (l != null)
                {
                    UserUsed = SqlDbUser.GetUsed(UserAddress);
                    UserCapacity = l.Capacity;
                }
            }
            else
            {
                UserUsed = u.Used;
                UserCapacity = u.Capacity;
            }
            // Only the size difference counts. For example, used 950 with an old length of 100 and
            // a new length of 180 against capacity 1000 gives 1030 and Result 10, while a new
            // length of 140 gives 990 and passes.
            if (UserCapacity > 0 && (UserUsed - file.Length + Content.Length) > UserCapacity)
            {
                rst.Result = 10;
                rst.Message = "用户空间不足";
                return rst;
            }
            if ((StorageUsed - file.Length + Content.Length) > StorageCapacity)
            {
                rst.Result = 9;
                rst.Message = "存储设备空间不足";
                return rst;
            }

            // Snapshot of the old stored names and path, taken before SaveRewriteData changes file
            // by ref. Without it, the cleanup below would have no way to find the previous files.
            DbFile f = new DbFile();
            f.StoragePath = file.StoragePath;
            f.Length = file.Length;
            f.Thumb = file.Thumb;
            f.Preview = file.Preview;
            f.Filename = file.Filename;

            // Fileing gets the storage path from the storage record. The rotate methods use the
            // path stored on the file record instead.
            rst = Fileing.SaveRewriteData(store.Path, Content, ref file);
            if (rst.Result == 0)
            {
                // The new name is applied only after the content has been saved, so a failed write
                // leaves the record unchanged.
                file.Name = Filename;

                rst = SqlDbFile.Edit(file);
                if (rst.Result == 0)
                {
                    // RemoveTag runs only after a successful Edit, and the Tags passed in are
                    // written after it.
                    SqlDbFile.RemoveTag(file.FileId, 0, string.Empty);
                    // Old files are deleted only for Source 1, and only when Exists finds no
                    // record still using the old stored name. Records can share one physical file;
                    // for example, a copy within the same storage keeps the Filename.
                    if (file.Source == 1 && SqlDbFile.Exists(file.StorageId, f.Filename) <= 0)
                    {
                        Fileing.Delete(SFile.GetPhysicalPath(store.Path, f.Filename));
                        Fileing.Delete(SFile.GetPhysicalPath(store.Path, f.Preview));
                        Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, f.Thumb));
                    }
                    // Tags are written under the FileId passed in, which is the same record that
                    // was just edited.
                    if (Tags != null && FileId > 0)
                    {
                        foreach (string key in Tags.Keys)
                        {
                            int attributeid = Base.ToInt(key);
                            if (attributeid > 0)
                            {
                                if (!Base.IsNull(Tags[key]))
                                {
                                    string[] tags = Base.GetStrings(Tags.GetString(key));
                                    for (int t = 0; t < tags.Length; t++)
                                    {
                                        if (!Base.IsNull(tags[t]))
                                            SqlDbFile.SetTag(FileId, attributeid, file.OwnerId, tags[t]);
                                    }
                                }
                            }
                        }
                    }
                    // Logged under the FileId passed in, with the new Filename in the text.
                    Log.Append(Filename, "更新文件（" + Filename + "）", UserId, Current.UserAddress, FileId, 9, 4, 0);
                }
            }

            return rst;
        }

        /// <summary>
        /// Replaces an existing file with an uploaded one. Filename is used only in the log text;
        /// the record's Name comes from whatever SaveUpdateFile sets on file.
        /// </summary>
        public static ResultData DoUpdate(int FileId, string Filename, HttpPostedFile FileData)
        {
            SHashTable Data = new SHashTable();
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                rst.Result = 4;
                rst.Message = "文件不存在或已删除";
                return rst;
            }

            int UserId = User.GetTicket(false).UserId;
            string UserAddress = Current.UserAddress;
            long UserUsed = 0, UserCapacity = 0;
            long StorageUsed = 0, StorageCapacity = 0;

            DbStorage store = SqlDbStorage.Detail(file.StorageId);
            if (store != null)
            {
                StorageCapacity = store.Capacity;
                StorageUsed = store.Used;
            }
            else
            {
                rst.Result = 3;
                rst.Message = "存储设备不存在或已删除";
                return rst;
            }

            DbUser u = SqlDbUser.Detail(UserId, false);
            if (u == null)
            {
                DbLevel l = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                if (l != null)
                {
                    UserUsed = SqlDbUser.GetUsed(UserAddress);
                    UserCapacity = l.Capacity;
                }
            }
            else
            {
                UserUsed = u.Used;
                UserCapacity = u.Capacity;
            }
            // Net size check, as in DoRewrite, using the uploaded ContentLength in place of the
            // old length.
            if (UserCapacity > 0 && (UserUsed - file.Length + FileData.ContentLength) > UserCapacity)
            {
                rst.Result = 10;
                rst.Message = "用户空间不足";
                return rst;
            }
            if ((StorageUsed - file.Length + FileData.ContentLength) > StorageCapacity)
            {
                rst.Result = 9;
                rst.Message = "存储设备空间不足";
                return rst;
            }

            // Old names and path are kept before SaveUpdateFile changes file, so the previous
            // files can be deleted after the record is saved.
            DbFile f = new DbFile();
            f.StoragePath = file.StoragePath;
            f.Length = file.Length;
            f.Thumb = file.Thumb;
            f.Preview = file.Preview;
            f.Filename = file.Filename;

            // Fills Data with attribute values from the upload, which are stored below with
            // SetSpecial.
            rst = Fileing.SaveUpdateFile(store.Path, FileData, ref file, ref Data);
            if (rst.Result == 0)
            {
                rst = SqlDbFile.Edit(file);
                if (rst.Result == 0)
                {
                    SqlDbFile.RemoveTag(file.FileId, 0, string.Empty);
                    // The old files are removed only when no record still points at the previous
                    // stored name, the same rule as in DoRewrite.
                    if (file.Source == 1 && SqlDbFile.Exists(file.StorageId, f.Filename) <= 0)
                    {
                        Fileing.Delete(SFile.GetPhysicalPath(store.Path, f.Filename));
                        Fileing.Delete(SFile.GetPhysicalPath(store.Path, f.Preview));
                        Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, f.Thumb));
                    }
                    // Unlike the tag loops elsewhere, this one has no FileId > 0 check; it uses
                    // the loaded record's FileId.
                    if (Data != null)
                    {
                        foreach (string key in Data.Keys)
                        {
                            int attributeid = Base.ToInt(key);
                            if (attributeid > 0)
                            {
                                SqlDbFile.SetSpecial(file.FileId, attributeid, file.OwnerId, Data.GetString(key));
                            }
                        }
                    }
                    Log.Append(Filename, "更新文件（" + Filename + "）", UserId, Current.UserAddress, FileId, 9, 4, 0);
                }
            }

            return rst;
        }

        /// <summary>
        /// Changes only the details (name, remark, topic and vote flags) and the tags; the physical
        /// file is not touched. The log uses the OwnerId and OwnerIP the caller passes in, not the
        /// current ticket.
        /// </summary>
        public static ResultData DoEdit(int FileId, int OwnerId, string OwnerIP, string Name, string Remark, bool Topic, bool Vote, SHashTable Tags)
        {
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            // Result 3 here for a missing file, while DoRewrite and DoUpdate use 4 for the same
            // message.
            if (file == null)
            {
                rst.Result = 3;
                rst.Message = "文件不存在或已删除";
            }
            else
            {
                file.Name = Name;
                file.Remark = Remark;
                file.Topic = Topic;
                file.Vote = Vote;
                rst = SqlDbFile.Edit(file);
                if (rst.Result == 0)
                {
                    if (Tags != null && FileId > 0)
                    {
                        foreach (string key in Tags.Keys)
                        {
                            int attributeid = Base.ToInt(key);
                            if (attributeid > 0)
                            {
                                // RemoveTag is called for every valid attribute key in Tags, even
                                // when its new value is empty, so such a key results in no new
                                // tags for that attribute. Attributes missing from Tags get no
                                // call at all.
                                SqlDbFile.RemoveTag(file.FileId, attributeid, null);
                                if (!Base.IsNull(Tags[key]))
                                {
                                    string[] tags = Base.GetStrings(Tags.GetString(key));
                                    for (int t = 0; t < tags.Length; t++)
                                    {
                                        if (!Base.IsNull(tags[t]))
                                            SqlDbFile.SetTag(FileId, attributeid, file.OwnerId, tags[t]);
                                    }
                                }
                            }
                        }
                    }

                    // The success and failure messages include DisplayPath before the name, so the
                    // user sees the folder path as well.
                    rst.Message = "编辑文件（" + file.DisplayPath + file.Name + "）信息成功";
                    Log.Append(file.Name, "编辑文件（" + file.Name + "）信息", OwnerId, OwnerIP, FileId, 9, 4, 0);
                }
                else rst.Message = "编辑文件（" + file.DisplayPath + file.Name + "）信息失败";
            }

            return rst;
        }

        /// <summary>
        /// Rotates an image file left through Fileing and saves the changed record. The old stored
        /// files are then deleted if no record still uses them. Both a failed rotation and a failed
        /// Edit give the same failure message.
        /// </summary>
        public static ResultData DoTurnLeft(int FileId, int OwnerId, string OwnerIP)
        {
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                rst.Result = 3;
                rst.Message = "文件不存在或已删除";
            }
            else
            {
                // Old names and path are kept because SaveTurnLeft may change file's stored names
                // and thumbnails by ref.
                DbFile f = new DbFile();
                f.StoragePath = file.StoragePath;
                f.Length = file.Length;
                f.Thumb = file.Thumb;
                f.Preview = file.Preview;
                f.Filename = file.Filename;

                // Works on the path stored on the file record, not on a fresh storage lookup.
                rst = Fileing.SaveTurnLeft(file.StoragePath, ref file);
                if (rst.Result == 0)
                {
                    rst = SqlDbFile.Edit(file);
                    if (rst.Result == 0)
                    {
                        if (file.Source == 1 && SqlDbFile.Exists(file.StorageId, f.Filename) <= 0)
                        {
                            // The cleanup uses the snapshot's StoragePath, so the old files are
                            // found where they were before the rotation.
                            Fileing.Delete(SFile.GetPhysicalPath(f.StoragePath, f.Filename));
                            Fileing.Delete(SFile.GetPhysicalPath(f.StoragePath, f.Preview));
                            Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, f.Thumb));
                        }

                        rst.Message = "左旋转文件（" + file.DisplayPath + file.Name + "）成功";
                        Log.Append(file.Name, "左旋转文件（" + file.Name + "）", OwnerId, OwnerIP, FileId, 9, 4, 0);
                    }
                    else rst.Message = "左旋转文件（" + file.DisplayPath + file.Name + "）失败";
                }
                else rst.Message = "左旋转文件（" + file.DisplayPath + file.Name + "）失败";
            }

            return rst;
        }

        /// <summary>
        /// Mirrors DoTurnLeft, calling SaveTurnRight and using right-rotation messages; the
        /// snapshot and cleanup rules are the same.
        /// </summary>
        public static ResultData DoTurnRight(int FileId, int OwnerId, string OwnerIP)
        {
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                rst.Result = 3;
                rst.Message = "文件不存在或已删除";
            }
            else
            {
                DbFile f = new DbFile();
                f.StoragePath = file.StoragePath;
                f.Length = file.Length;
                f.Thumb = file.Thumb;
                f.Preview = file.Preview;
                f.Filename = file.Filename;

                rst = Fileing.SaveTurnRight(file.StoragePath, ref file);
                if (rst.Result == 0)
                {
                    rst = SqlDbFile.Edit(file);
                    if (rst.Result == 0)
                    {
                        if (file.Source == 1 && SqlDbFile.Exists(file.StorageId, f.Filename) <= 0)
                        {
                            Fileing.Delete(SFile.GetPhysicalPath(f.StoragePath, f.Filename));
                            Fileing.Delete(SFile.GetPhysicalPath(f.StoragePath, f.Preview));
                            Fileing.Delete(SFile.GetPhysicalPath(Current.PhysicalPath, f.Thumb));
                        }

                        rst.Message = "右旋转文件（" + file.DisplayPath + file.Name + "）成功";
                        Log.Append(file.Name, "右旋转文件（" + file.Name + "）", OwnerId, OwnerIP, FileId, 9, 4, 0);
                    }
                    else rst.Message = "右旋转文件（" + file.DisplayPath + file.Name + "）失败";
                }
                else rst.Message = "右旋转文件（" + file.DisplayPath + file.Name + "）失败";
            }

            return rst;
        }

        /// <summary>
        /// Moves a file by inserting a new record at the target and deleting the source record. The
        /// checks run in order: file missing gives 6, storage missing gives 5, and a FolderId above
        /// 0 with no folder gives 4. FolderId 0 skips the folder check, and the denial message then
        /// names the storage.
        /// </summary>
        public static ResultData DoMove(int FileId, int OwnerId, string OwnerIP, int StorageId, int FolderId, bool Convert, string PhysicalPath)
        {
            ResultData rst = new ResultData();

            DbFile f = new DbFile();

            DbFile file = SqlDbFile.Detail(FileId);
            DbStorage store = SqlDbStorage.Detail(StorageId);
            DbFolder folder = SqlDbFolder.Detail(FolderId);
            if (file == null)
            {
                rst.Result = 6;
                rst.Message = "文件不存在或已删除";
            }
            else if (store == null)
            {
                rst.Result = 5;
                rst.Message = "存储设备不存在或已删除";
            }
            else if (FolderId > 0 && folder == null)
            {
                rst.Result = 4;
                rst.Message = "文件夹不存在或已删除";
            }
            else
            {
                // The new record copies the source's content fields. Its owner comes from the
                // caller, it gets the target storage and folder, Last is set to now, and
                // StoragePath is the target storage's path.
                f.Name = file.Name;
                f.Remark = file.Remark;
                f.OwnerId = OwnerId;
                f.OwnerIP = OwnerIP;
                f.StorageId = StorageId;
                f.FolderId = FolderId;
                f.Source = file.Source;
                f.Type = file.Type;
                f.Extension = file.Extension;
                f.Length = file.Length;
                f.Thumb = file.Thumb;
                f.Preview = file.Preview;
                f.Filename = file.Filename;
                f.Lock = file.Lock;
                f.Topic = file.Topic;
                f.Vote = file.Vote;
                f.State = file.State;
                f.First = file.First;
                f.Last = DateTime.Now;
                f.StoragePath = store.Path;

                // Write permission on the target folder is required before any name check or disk
                // work.
                DbPopem p = SqlDbPopem.Exists(OwnerId, FolderId, 2);
                if (p.PopemWrite)
                {
                    // Looks for a file with the same name in the target storage and folder,
                    // passing owner 0 to the lookup.
                    int sameFileId = SqlDbFile.GetId(f.Name, StorageId, FolderId, 0);
                    if (sameFileId > 0)
                    {
                        // Convert allows overwriting the existing file, but only with edit
                        // permission on that file; otherwise the result is 2. Without Convert, a
                        // name clash returns 3.
                        if (Convert)
                        {
                            p = SqlDbPopem.Exists(OwnerId, sameFileId, 3);
                            if (p.PopemEdit)
                            {
                                // Files are moved on disk only between storages. Within one
                                // storage, f keeps the same Filename, so the new record points at
                                // the existing physical file.
                                if (file.StorageId != f.StorageId)
                                {
                                    rst = Fileing.Move(file, ref f, PhysicalPath);
                                }
                                // The file being overwritten goes through DoDelete, which removes
                                // its record, its physical files if unreferenced, and logs. A
                                // failure there stops the move and gives the overwrite-failed
                                // message.
                                if (rst.Result == 0) rst = DoDelete(sameFileId, OwnerId, OwnerIP, PhysicalPath);
                                if (rst.Result == 0)
                                {
                                    rst = SqlDbFile.Add(f);
                                    if (rst.Result == 0)
                                    {
                                        // Tags are read from the source FileId and written to the
                                        // new record's id, found by name, storage, folder and
                                        // owner. Rows with an AttributeId of 0 or less are
                                        // skipped.
                                        SDataSet sd = SqlDbFile.GetTags(FileId);
                                        int CopyId = SqlDbFile.GetId(f.Name, f.StorageId, f.FolderId, f.OwnerId);
                                        if (sd != null && sd.RowCount > 0 && CopyId > 0)
                                        {
                                            for (int i = 0; i < sd.RowCount; i++)
                                            {
                                                if (sd.GetInt(i, "AttributeId") > 0)
                                                {
                                                    SqlDbFile.SetTag(CopyId, sd.GetInt(i, "AttributeId"), f.OwnerId, sd.GetString(i, "TagName"));
                                                }
                                            }
                                        }
                                        // The source record is removed last. Within one storage,
                                        // the new record already uses the same Filename, so
                                        // DoDelete's Exists check keeps the physical file. rst is
                                        // not taken from this call.
                                        DoDelete(FileId, OwnerId, OwnerIP, PhysicalPath);
                                        rst.Result = 0;
                                        rst.Message = "文件（" + f.Name + "）移动成功";
                                    }
                                    else
                                    {
                                        // Result 1, with the insert's own message added after the
                                        // move-failed text.
                                        rst.Result = 1;
                                        rst.Message = "文件（" + f.Name + "）移动失败，" + rst.Message;
                                    }
                                }
                                else
                                {
                                    rst.Result = 1;
                                    rst.Message = "文件（" + f.Name + "）覆盖失败";
                                }
                            }
                            else
                            {
                                rst.Result = 2;
                                rst.Message = "无文件（" + file.Name + "）的覆盖权限";
                            }
                        }
                        else
                        {
                            rst.Result = 3;
                            rst.Message = "此路径下已有（" + file.Name + "）的同名文件";
                        }
                    }
                    else
                    {
                        // No name clash in the target. The same disk-move, insert and tag-copy
                        // steps run, without overwriting anything.
                        if (file.StorageId != f.StorageId)
                        {
                            rst = Fileing.Move(file, ref f, PhysicalPath);
                        }

                        if (rst.Result == 0) rst = SqlDbFile.Add(f);
                        if (rst.Result == 0)
                        {
                            SDataSet sd = SqlDbFile.GetTags(FileId);
                            int CopyId = SqlDbFile.GetId(f.Name, f.StorageId, f.FolderId, f.OwnerId);
                            if (sd != null && sd.RowCount > 0 && CopyId > 0)
                            {
                                for (int i = 0; i < sd.RowCount; i++)
                                {
                                    if (sd.GetInt(i, "AttributeId") > 0)
                                    {
                                        SqlDbFile.SetTag(CopyId, sd.GetInt(i, "AttributeId"), f.OwnerId, sd.GetString(i, "TagName"));
                                    }
                                }
                            }
                            DoDelete(FileId, OwnerId, OwnerIP, PhysicalPath);
                            rst.Result = 0;
                            rst.Message = "文件（" + f.Name + "）移动成功";
                        }
                        else
                        {
                            rst.Result = 1;
                            rst.Message = "文件（" + f.Name + "）移动失败，" + rst.Message;
                        }
                    }
                }
                else
                {
                    // Without write permission on the target folder, nothing changes and Result 1
                    // is returned.
                    rst.Result = 1;
                    rst.Message = "目标路径（" + ((folder == null) ? store.Name + ">" : folder.DisplayPath + folder.Name + "/") + "）没有移动权限";
                }
            }

            return rst;
        }

        /// <summary>
        /// Copies a file by inserting a new record at the target, with the same checks, result
        /// codes and overwrite rules as DoMove. The source record is left in place, and the copy is
        /// owned by the caller.
        /// </summary>
        public static ResultData DoCopy(int FileId, int OwnerId, string OwnerIP, int StorageId, int FolderId, bool Convert, string PhysicalPath)
        {
            ResultData rst = new ResultData();

            DbFile f = new DbFile();

            DbFile file = SqlDbFile.Detail(FileId);
            DbStorage store = SqlDbStorage.Detail(StorageId);
            DbFolder folder = SqlDbFolder.Detail(FolderId);
            if (file == null)
            {
                rst.Result = 6;
                rst.Message = "文件不存在或已删除";
            }
            else if (store == null)
            {
                rst.Result = 5;
                rst.Message = "存储设备不存在或已删除";
            }
            else if (FolderId > 0 && folder == null)
            {
                rst.Result = 4;
                rst.Message = "文件夹不存在或已删除";
            }
            else
            {
                f.Name = file.Name;
                f.Remark = file.Remark;
                f.OwnerId = OwnerId;
                f.OwnerIP = OwnerIP;
                f.StorageId = StorageId;
                f.FolderId = FolderId;
                f.Source = file.Source;
                f.Type = file.Type;
                f.Extension = file.Extension;
                f.Length = file.Length;
                f.Thumb = file.Thumb;
                f.Preview = file.Preview;
                f.Filename = file.Filename;
                f.Lock = file.Lock;
                f.Topic = file.Topic;
                f.Vote = file.Vote;
                f.State = file.State;
                f.First = file.First;
                f.Last = DateTime.Now;
                f.StoragePath = store.Path;

                DbPopem p = SqlDbPopem.Exists(OwnerId, FolderId, 2);
                if (p.PopemWrite)
                {
                    int sameFileId = SqlDbFile.GetId(f.Name, StorageId, FolderId, 0);
                    if (sameFileId > 0)
                    {
                        if (Convert)
                        {
                            p = SqlDbPopem.Exists(OwnerId, sameFileId, 3);
                            if (p.PopemEdit)
                            {
                                // Data is copied on disk only between storages. Within one
                                // storage, both records share one physical file, and the Exists
                                // checks in the delete paths rely on that.
                                if (file.StorageId != f.StorageId)
                                {
                                    rst = Fileing.Copy(file, ref f, PhysicalPath);
                                }
                                // As in DoMove, a same-named target is removed through DoDelete
                                // before the copy is inserted.
                                if (rst.Result == 0) rst = DoDelete(sameFileId, OwnerId, OwnerIP, PhysicalPath);
                                if (rst.Result == 0)
                                {
                                    rst = SqlDbFile.Add(f);
                                    if (rst.Result == 0)
                                    {
                                        // Tags are copied from the source to the new record, found
                                        // again by its name, storage, folder and owner.
                                        SDataSet sd = SqlDbFile.GetTags(FileId);
                                        int CopyId = SqlDbFile.GetId(f.Name, f.StorageId, f.FolderId, f.OwnerId);
                                        if (sd != null && sd.RowCount > 0 && CopyId > 0)
                                        {
                                            for (int i = 0; i < sd.RowCount; i++)
                                            {
                                                if (sd.GetInt(i, "AttributeId") > 0)
                                                {
                                                    SqlDbFile.SetTag(CopyId, sd.GetInt(i, "AttributeId"), f.OwnerId, sd.GetString(i, "TagName"));
                                                }
                                            }
                                        }
                                        rst.Result = 0;
                                        rst.Message = "文件（" + f.Name + "）复制成功";
                                    }
                                    else
                                    {
                                        rst.Result = 1;
                                        rst.Message = "文件（" + f.Name + "）复制失败，" + rst.Message;
                                    }
                                }
                                else
                                {
                                    rst.Result = 1;
                                    rst.Message = "文件（" + f.Name + "）覆盖失败";
                                }
                            }
                            else
                            {
                                rst.Result = 2;
                                rst.Message = "无文件（" + file.Name + "）的覆盖权限";
                            }
                        }
                        else
                        {
                            rst.Result = 3;
                            rst.Message = "此路径下已有（" + file.Name + "）的同名文件";
                        }
                    }
                    else
                    {
                        if (file.StorageId != f.StorageId)
                        {
                            rst = Fileing.Copy(file, ref f, PhysicalPath);
                        }

                        // An insert is attempted only if the disk copy (when there was one)
                        // returned 0.
                        if (rst.Result == 0) rst = SqlDbFile.Add(f);
                        if (rst.Result == 0)
                        {
                            SDataSet sd = SqlDbFile.GetTags(FileId);
                            int CopyId = SqlDbFile.GetId(f.Name, f.StorageId, f.FolderId, f.OwnerId);
                            if (sd != null && sd.RowCount > 0 && CopyId > 0)
                            {
                                for (int i = 0; i < sd.RowCount; i++)
                                {
                                    if (sd.GetInt(i, "AttributeId") > 0)
                                    {
                                        SqlDbFile.SetTag(CopyId, sd.GetInt(i, "AttributeId"), f.OwnerId, sd.GetString(i, "TagName"));
                                    }
                                }
                            }
                            rst.Result = 0;
                            rst.Message = "文件（" + f.Name + "）复制成功";
                        }
                        else
                        {
                            rst.Result = 1;
                            rst.Message = "文件（" + f.Name + "）复制失败，" + rst.Message;
                        }
                    }
                }
                else
                {
                    // Same denial text as DoMove's when write permission on the target folder is
                    // missing.
                    rst.Result = 1;
                    rst.Message = "目标路径（" + ((folder == null) ? store.Name + ">" : folder.DisplayPath + folder.Name + "/") + "）没有移动权限";
                }
            }

            return rst;
        }

        /// <summary>
        /// Deletes one record, then its physical files if nothing else uses them. PhysicalPath is
        /// the base for the thumbnail, so callers pass the site's physical path.
        /// </summary>
        public static ResultData DoDelete(int FileId, int OwnerId, string OwnerIP, string PhysicalPath)
        {
            ResultData rst = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            // Result 3 when the record is already gone. No files are touched.
            if (file == null)
            {
                rst.Result = 3;
                rst.Message = "文件不存在或已删除";
            }
            else
            {
                // The record is deleted before the Exists check below, so this record no longer
                // counts as a user of its stored file.
                rst = SqlDbFile.Delete(FileId);
                if (rst.Result == 0)
                {
                    rst.Message = "文件（" + file.DisplayPath + file.Name + "）删除成功";
                    // Shared files survive. For example, with two records sharing a Filename,
                    // deleting the first leaves Exists at 1 and keeps the files; deleting the
                    // second brings it to 0 and removes them. Records whose Source is not 1 never
                    // have their files removed here.
                    if (file.Source == 1 && SqlDbFile.Exists(file.StorageId, file.Filename) <= 0)
                    {
                        Fileing.Delete(SFile.GetPhysicalPath(file.StoragePath, file.Filename));
                        Fileing.Delete(SFile.GetPhysicalPath(file.StoragePath, file.Preview));
                        Fileing.Delete(SFile.GetPhysicalPath(PhysicalPath, file.Thumb));
                    }
                    Log.Append(file.Name, "删除文件（" + file.Name + "）", OwnerId, OwnerIP, FileId, 9, 2, 0);
                }
                else rst.Message = "文件（" + file.DisplayPath + file.Name + "）删除失败";
            }
            return rst;
        }

        /// <summary>
        /// Adds a comment to a file for the current ticket's user and address, after checking that
        /// the file exists.
        /// </summary>
        public static ResultData DoPostTopic(int FileId, string Name, string Remark)
        {
            ResultData r = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                r.Result = 3;
                r.Message = "文件不存在或已删除";
            }
            else
            {
                DbTicket Ticket = User.GetTicket(false);

                // SetTopic's result becomes the method's result, with its message replaced by the
                // success or failure text.
                r = SqlDbFile.SetTopic(FileId, Ticket.UserId, Current.UserAddress, Name, Remark);
                if (r.Result == 0)
                {
                    r.Message = "为文件（" + file.Name + "）添加评论成功";
                    Log.Append(file.Name, "为文件（" + file.Name + "）添加评论", Ticket.UserId, Current.UserAddress, FileId, 9, 8, 0);
                }
                else r.Message = "为文件（" + file.Name + "）添加评论失败";
            }

            return r;
        }

        /// <summary>
        /// Removes the comment with TopicId from the file. The ticket is read only for the log
        /// entry.
        /// </summary>
        public static ResultData DoRemoveTopic(int FileId, int TopicId)
        {
            ResultData r = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                r.Result = 3;
                r.Message = "文件不存在或已删除";
            }
            else
            {
                DbTicket Ticket = User.GetTicket(false);

                r = SqlDbFile.RemoveTopic(FileId, TopicId);
                if (r.Result == 0)
                {
                    r.Message = "删除文件（" + file.Name + "）评论成功";
                    Log.Append(file.Name, "删除文件（" + file.Name + "）评论", Ticket.UserId, Current.UserAddress, FileId, 9, 21, 0);
                }
                else r.Message = "删除文件（" + file.Name + "）评论失败";
            }

            return r;
        }

        /// <summary>
        /// A vote is stored only as a log entry. Log.Append's result decides the outcome, and the
        /// last argument is passed through to it as given.
        /// </summary>
        public static ResultData DoSetVouch(int FileId)
        {
            ResultData r = new ResultData();

            DbFile file = SqlDbFile.Detail(FileId);
            if (file == null)
            {
                r.Result = 3;
                r.Message = "文件不存在或已删除";
            }
            else
            {
                DbTicket Ticket = User.GetTicket(false);

                // Result 0 means the vote was recorded, and 1 is turned into the repeat-vote
                // message below. Any other value gives the generic failure message.
                r = Log.Append(file.Name, "为文件（" + file.Name + "）投票", Ticket.UserId, Current.UserAddress, FileId, 9, 9, 1440);
                if (r.Result == 0)
                {
                    r.Message = "为文件（" + file.Name + "）投票成功";
                }
                else if (r.Result == 1)
                {
                    r.Message = "一天内同一用户只能为同一个文件投票 1 次";
                }
                else r.Message = "为文件（" + file.Name + "）投票失败";
            }

            return r;
        }
    }
}
