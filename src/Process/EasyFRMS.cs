/*
 * Renders HTML for the resource browser and the message attachment list, records permission
 * settings on files and folders, and runs bulk delete, move and copy jobs on background threads.
 * The rendering methods load a cached TemplateRepeater, fill its header, item and footer
 * placeholders, and join the results. Popem writes a DbPopem row through SqlDbPopem and logs the
 * action when the store reports Result 0. Each Thread class captures the requesting user, address,
 * physical path and Windows identity in its constructor, then starts a worker that impersonates
 * that identity and walks the Resources table (key is an id string, value a type where 3 means
 * file and anything else folder). The worker appends timestamped messages to a synchronized list
 * that callers drain through Logs, while State lets a caller stop it and reports completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;

using Belsalia;
using Belsalia.Data;
using Belsalia.Component;
using Belsalia.Extand;
using Belsalia.Handler;

namespace Process
{
    /// <summary>
    /// Builds the HTML fragments for the file browser and for a message's attachment list.
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// Returns either a listing of one storage or folder, or keyword search results across
        /// storages, as header plus one item per row plus a pager footer; with no storage and no
        /// keyword it returns the storage list instead.
        /// </summary>
        public static string GetResourceList(DbTicket TheTicket, bool IsList, string Keyword, int StorageId, int FolderId, int PageId, int PageSize, string Order)
        {
            // A keyword search works even when StorageId is 0, so either condition selects the
            // resource listing.
            if (StorageId > 0 || !Belsalia.Base.IsNull(Keyword))
            {
                // Default title, kept when the storage or folder record is not found.
                string Path = "未知路径";
                bool CanCreate = false;
                bool CanUpload = false;
                // FolderId 0 means the storage root, so permission is looked up with type 1
                // against the storage id; otherwise type 2 against the folder id. With no
                // permission row both flags stay false.
                if (FolderId == 0)
                {
                    DbPopem ThePopem = SqlDbPopem.Exists(TheTicket.UserId, StorageId, 1);
                    DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
                    if (TheStorage != null) Path = TheStorage.Name;
                    if (ThePopem != null) CanCreate = ThePopem.PopemCreate;
                    if (ThePopem != null) CanUpload = ThePopem.PopemWrite;
                }
                else
                {
                    DbPopem ThePopem = SqlDbPopem.Exists(TheTicket.UserId, FolderId, 2);
                    DbFolder TheFolder = SqlDbFolder.Detail(FolderId);
                    if (TheFolder != null) Path = TheFolder.Name;
                    if (ThePopem != null) CanCreate = ThePopem.PopemCreate;
                    if (ThePopem != null) CanUpload = ThePopem.PopemWrite;
                }
                SDataSet TheResource;
                // Without a keyword the list is scoped to the given storage and folder; a search
                // passes -1 for both.
                if (Belsalia.Base.IsNull(Keyword))
                {
                    TheResource = SqlDbResource.List(null, TheTicket.UserId, 0, null, StorageId, FolderId, 0, 1, PageId, PageSize, Order);
                }
                else 
                {
                    TheResource = SqlDbResource.List(Keyword, TheTicket.UserId, 0, null, -1, -1, 0, 1, PageId, PageSize, Order);
                }
                StringBuilder TheBuilder = new StringBuilder();
                // The template file differs only by view mode, e.g. IsList true loads
                // ResourceList.htm and false loads ResourceThumb.htm, cached with a one-hour
                // expiry.
                TemplateRepeater TheRepeater = WebCache.GetTemplateRepeater(Belsalia.Current.PhysicalPath + "Template\\Broswer\\Resource" + (IsList ? "List" : "Thumb") + ".htm", DateTime.Now.AddHours(1));
                TheRepeater.Header.Replace("$Local$", Belsalia.Current.Path);
                // In search mode the title quotes the keyword instead of the storage or folder
                // name; either way it is HTML-encoded.
                TheRepeater.Header.Replace("$Title$", HttpUtility.HtmlEncode(Belsalia.Base.IsNull(Keyword) ? Path : "搜索关键词“" + Keyword + "”结果"));
                TheRepeater.Header.Replace("$StorageId$", StorageId.ToString());
                TheRepeater.Header.Replace("$FolderId$", FolderId.ToString());
                // Emitted as JavaScript literals so the template's script can enable or disable
                // the create and upload actions.
                TheRepeater.Header.Replace("$CanCreate$", CanCreate ? "true" : "false");
                TheRepeater.Header.Replace("$CanUpload$", CanUpload ? "true" : "false");
                TheBuilder.Append(TheRepeater.Header.ToString());
                for (int i = 0; i < TheResource.RowCount; i++)
                {
                    int CanRead = TheResource.GetInt(i, "CanRead");
                    int CanEdit = TheResource.GetInt(i, "CanEdit");
                    int CanDownload = TheResource.GetInt(i, "CanDownload");
                    // Composite id passed to the client script, e.g. storage 4 and resource 17
                    // give "4_17".
                    string ResourceId = TheResource.GetInt(i, "StorageId") + "_" + TheResource.GetInt(i, "ResourceId");
                    StringBuilder TheRepeat = new StringBuilder(TheRepeater.Item.ToString());
                    TheRepeat.Replace("$Local$", Belsalia.Current.Path);
                    // Rows with ResourceType 2, which the rest of this code treats as folders,
                    // show no size; others get Length formatted by ToSize.
                    TheRepeat.Replace("R[LengthName]", TheResource.GetLong(i, "ResourceType") == 2 ? "" : Belsalia.Base.ToSize(TheResource.GetLong(i, "Length")));
                    TheRepeat.Replace("R[Css]", CanRead > 0 ? "item" : "disabled");
                    TheRepeat.Replace("R[CanSelected]", CanRead > 0 ? "" : "disabled");
                    // Unreadable rows always get the stop icon; readable rows use their Thumb
                    // value, or an extension icon when it is empty, e.g. Extension "pdf" gives
                    // Template/Image/ExtensionBig/pdf.gif.
                    TheRepeat.Replace("R[ThumbUrl]", CanRead > 0 ? Belsalia.Base.IsNull(TheResource.GetString(i, "Thumb")) ? "Template/Image/ExtensionBig/" + TheResource.GetString(i, "Extension") + ".gif" : TheResource.GetString(i, "Thumb") : "Template/Image/icon_thumb_stop.gif");
                    // The edit and download links appear only when the row's permission count is
                    // above zero; otherwise the token is removed.
                    TheRepeat.Replace("R[DoEdit]", CanEdit > 0 ? "<a href=\"javascript:__LISTVIEW.ItemEdit('" + ResourceId + "');\" title=\"编辑\"><img src=\"" + Belsalia.Current.Path + "Template/Image/icon_action_modify.gif\" align=\"absmiddle\" /></a>" : "");
                    TheRepeat.Replace("R[DoDownload]", CanDownload > 0 ? "<a href=\"javascript:__LISTVIEW.ItemDownload('" + ResourceId + "');\" title=\"下载\"><img src=\"" + Belsalia.Current.Path + "Template/Image/icon_action_download.gif\" align=\"absmiddle\" /></a>" : "");
                    // Runs after the computed tokens above, so those are already filled; every
                    // remaining R[Column] token is replaced with that column's HTML-encoded value.
                    for (int j = 0; j < TheResource.Tables[0].Columns.Count; j++)
                    {
                        TheRepeat.Replace("R[" + TheResource.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(TheResource.GetString(i, TheResource.Tables[0].Columns[j].ColumnName)));
                    }
                    TheBuilder.Append(TheRepeat.ToString());
                }
                TheRepeater.Footer.Replace("$Local$", Belsalia.Current.Path);
                // Pager links call __LISTVIEW.Repaint with the target page, so paging reloads
                // through this method rather than a full page load.
                TheRepeater.Footer.Replace("$Pages$", Partial.Control.Pages(TheResource.GetPages(PageId, PageSize), PageId, "__LISTVIEW.Repaint({0});", Partial.PageMode.Ajax));
                TheBuilder.Append(TheRepeater.Footer.ToString());
                return TheBuilder.ToString();
            }
            return Storage.GetStorageList(TheTicket, IsList);
        }

        /// <summary>
        /// Takes parallel lists of ids and types and renders one item per non-empty id, looking up
        /// file details for type "3" and folder details for any other type.
        /// </summary>
        public static string GetAffixsList(string ResourcesId, string ResourcesType)
        {
            // Both lists are indexed by the same position, so the type list needs at least as many
            // entries as the id list.
            string[] Resources = Belsalia.Base.GetStrings(ResourcesId);
            string[] ResourceTypes = Belsalia.Base.GetStrings(ResourcesType);
            StringBuilder TheBuilder = new StringBuilder();
            TemplateRepeater TheRepeater = WebCache.GetTemplateRepeater(Belsalia.Current.PhysicalPath + "Template\\Personal\\Message\\Affixs.htm", DateTime.Now.AddHours(1));
            TheRepeater.Header.Replace("$Local$", Belsalia.Current.Path);
            // The download area is hidden when no ids were supplied.
            TheRepeater.Header.Replace("$DisplayDownload$", !Belsalia.Base.IsNull(ResourcesId) && Resources.Length != 0 ? "" : "style=\"display:none;\"");
            TheBuilder.Append(TheRepeater.Header.ToString());
            for (int i = 0; i < Resources.Length; i++)
            {
                // Empty entries are skipped, so blank positions in the id list produce no item.
                if (!Belsalia.Base.IsNull(Resources[i]))
                {
                    StringBuilder TheRepeat = new StringBuilder(TheRepeater.Item.ToString());
                    TheRepeat.Replace("$Local$", Belsalia.Current.Path);
                    TheRepeat.Replace("R[ResourceId]", Resources[i]);
                    TheRepeat.Replace("R[ResourceType]", ResourceTypes[i]);
                    if (ResourceTypes[i] == "3")
                    {
                        // A missing file still yields an item, with a blank name and size and the
                        // "unknown" extension.
                        DbFile TheFile = SqlDbFile.Detail(Belsalia.Base.ToInt(Resources[i]));
                        TheRepeat.Replace("R[ResourceName]", TheFile == null ? "" : TheFile.Name);
                        TheRepeat.Replace("R[ResourceExtension]", TheFile == null ? "unknown" : TheFile.Extension);
                        TheRepeat.Replace("R[ResourceLength]", TheFile == null ? "" : Belsalia.Base.ToSize(TheFile.Length));
                    }
                    else
                    {
                        DbFolder TheFolder = SqlDbFolder.Detail(Belsalia.Base.ToInt(Resources[i]));
                        TheRepeat.Replace("R[ResourceName]", TheFolder == null ? "" : TheFolder.Name);
                        // Folders always show the "folder" extension and no size.
                        TheRepeat.Replace("R[ResourceExtension]", "folder");
                        TheRepeat.Replace("R[ResourceLength]", "");
                    }
                    TheBuilder.Append(TheRepeat.ToString());
                }
            }
            TheBuilder.Append(TheRepeater.Footer.ToString());
            return TheBuilder.ToString();
        }
    }

    /// <summary>
    /// Adds, changes and removes permission settings for an owner on a file or folder, and logs
    /// each successful change under the acting user.
    /// </summary>
    public class Popem
    {
        /// <summary>
        /// Builds a DbPopem from the flags, stores it with SqlDbPopem.Append, and on Result 0 sets
        /// a success message and writes a log entry. For folders (type 2) with Mode true it also
        /// calls AppendSub with the same record.
        /// </summary>
        public static ResultData DoAdd(int ResourceId, int ResourceType, int OwnerId, int OwnerType, bool PopemCreate, bool PopemWrite, bool PopemEdit, bool PopemRead, bool PopemDownload, bool Mode)
        {
            ResultData Detail = new ResultData();
            int UserId = User.GetTicket(true).UserId;
            DbFile TheFile;
            DbFolder TheFolder;
            // The name is read before the write only for the message and log; type 3 is looked up
            // as a file, every other type as a folder, and a missing record gives an empty name.
            string Name = ResourceType == 3 ? ((TheFile = SqlDbFile.Detail(ResourceId)) == null ? "" : TheFile.Name) : ((TheFolder = SqlDbFolder.Detail(ResourceId)) == null ? "" : TheFolder.Name);
            DbPopem ThePopem = new DbPopem();
            ThePopem.OwnerId = OwnerId;
            ThePopem.OwnerType = OwnerType;
            ThePopem.ResourceId = ResourceId;
            ThePopem.ResourceType = ResourceType;
            ThePopem.PopemCreate = PopemCreate;
            ThePopem.PopemWrite = PopemWrite;
            ThePopem.PopemEdit = PopemEdit;
            ThePopem.PopemRead = PopemRead;
            ThePopem.PopemDownload = PopemDownload;
            Detail = SqlDbPopem.Append(ThePopem);
            if (Detail.Result == 0)
            {
                if (ResourceType == 2 && Mode) SqlDbPopem.AppendSub(ThePopem);
                Detail.Message = "添加资源（" + Name + "）权限设置成功";
                // The log category is ResourceType + 6, e.g. 9 for a file (3) and 8 for a folder
                // (2).
                Log.Append(Name, "添加资源（" + Name + "）权限设置", UserId, Belsalia.Current.UserAddress, ResourceId, ResourceType + 6, 4, 0);
            }
            return Detail;
        }

        /// <summary>
        /// Builds the same record as DoAdd and writes it through SqlDbPopem.Append, with AppendSub
        /// for folders when Mode is true; only the message and log text differ.
        /// </summary>
        public static ResultData DoEdit(int ResourceId, int ResourceType, int OwnerId, int OwnerType, bool PopemCreate, bool PopemWrite, bool PopemEdit, bool PopemRead, bool PopemDownload, bool Mode)
        {
            ResultData Detail = new ResultData();
            int UserId = User.GetTicket(true).UserId;
            DbFile TheFile;
            DbFolder TheFolder;
            string Name = ResourceType == 3 ? ((TheFile = SqlDbFile.Detail(ResourceId)) == null ? "" : TheFile.Name) : ((TheFolder = SqlDbFolder.Detail(ResourceId)) == null ? "" : TheFolder.Name);
            DbPopem ThePopem = new DbPopem();
            ThePopem.OwnerId = OwnerId;
            ThePopem.OwnerType = OwnerType;
            ThePopem.ResourceId = ResourceId;
            ThePopem.ResourceType = ResourceType;
            ThePopem.PopemCreate = PopemCreate;
            ThePopem.PopemWrite = PopemWrite;
            ThePopem.PopemEdit = PopemEdit;
            ThePopem.PopemRead = PopemRead;
            ThePopem.PopemDownload = PopemDownload;
            Detail = SqlDbPopem.Append(ThePopem);
            if (Detail.Result == 0)
            {
                if (ResourceType == 2 && Mode) SqlDbPopem.AppendSub(ThePopem);
                Detail.Message = "修改资源（" + Name + "）权限设置成功";
                Log.Append(Name, "修改资源（" + Name + "）权限设置", UserId, Belsalia.Current.UserAddress, ResourceId, ResourceType + 6, 4, 0);
            }
            return Detail;
        }

        /// <summary>
        /// Removes the owner's permission row and, only after Result 0, looks up the name for the
        /// message and log.
        /// </summary>
        public static ResultData DoDelete(int ResourceId, int ResourceType, int OwnerId, int OwnerType, bool Mode)
        {
            ResultData Detail = new ResultData();
            int UserId = User.GetTicket(true).UserId;
            Detail = SqlDbPopem.Remove(OwnerId, OwnerType, ResourceId, ResourceType);
            if (Detail.Result == 0)
            {
                DbFile TheFile;
                DbFolder TheFolder;
                string Name;
                // Type 3 is a file; every other type goes through the folder branch, which is the
                // only place RemoveSub runs when Mode is true.
                if (ResourceType == 3)
                {
                    TheFile = SqlDbFile.Detail(ResourceId);
                    Name = TheFile == null ? "" : TheFile.Name;
                }
                else
                {
                    TheFolder = SqlDbFolder.Detail(ResourceId);
                    Name = TheFolder == null ? "" : TheFolder.Name;
                    if (Mode) SqlDbPopem.RemoveSub(OwnerId, OwnerType, ResourceId, ResourceType);
                }
                Detail.Message = "删除资源（" + Name + "）权限设置成功";
                Log.Append(Name, "删除资源（" + Name + "）权限设置", UserId, Belsalia.Current.UserAddress, ResourceId, ResourceType + 6, 4, 0);
            }
            return Detail;
        }
    }

    /// <summary>
    /// Deletes a set of files and folders on a worker thread, recursing into folders and recording
    /// a message per item.
    /// </summary>
    public class ThreadDelete
    {
        /// <summary>
        /// 0 while running; the worker checks it before each item, so setting any other value skips
        /// the rest. The worker sets 2 when finished, even after a stop.
        /// </summary>
        public int _State;
        public int _OwnerId;
        public string _OwnerIP;
        public string _PhysicalPath;
        public Hashtable _Resources;
        /// <summary>
        /// Shared between the worker, which adds entries, and callers reading Logs.
        /// </summary>
        public ArrayList _Logs;
        public Thread _Main;
        /// <summary>
        /// Identity of the request thread, taken in the constructor so the worker can act as the
        /// same Windows account.
        /// </summary>
        public WindowsIdentity _UserTicket;

        public int State
        {
            set
            {
                _State = value;
            }
            get
            {
                return _State;
            }
        }

        /// <summary>
        /// Returns every entry since the previous read, one per line, then clears the list, so each
        /// entry is returned once. The SyncRoot lock keeps the worker's Add calls, which lock the
        /// same root, from slipping in between the read and the Clear.
        /// </summary>
        public string Logs
        {
            get
            {
                lock (_Logs.SyncRoot)
                {
                    string Logs = string.Empty;
                    foreach (Object Item in _Logs)
                    {
                        Logs += Item.ToString() + "\r\n";
                    }
                    _Logs.Clear();
                    return Logs;
                }
            }
        }


        /// <summary>
        /// Request-bound values such as the user address and physical path are copied here because
        /// the worker runs outside the request; the thread starts last, after every field is set.
        /// </summary>
        public ThreadDelete(Hashtable Resources)
        {
            _State = 0;
            _Resources = Resources;
            _OwnerId = User.GetTicket(false).UserId;
            _OwnerIP = Belsalia.Current.UserAddress;
            _Logs = ArrayList.Synchronized(new ArrayList());
            _PhysicalPath = Belsalia.Current.PhysicalPath;
            _UserTicket = WindowsIdentity.GetCurrent();
            this._Main = new Thread(this.ThreadStart);
            this._Main.Start();
        }

        public void ThreadStart()
        {
            // Impersonation applies to the worker thread only and is undone after the loop.
            WindowsIdentity _User = new WindowsIdentity(_UserTicket.Token);
            WindowsImpersonationContext _Context = _User.Impersonate();
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]开始删除文件资源");
            foreach (string Id in _Resources.Keys)
            {
                // Remaining keys are still enumerated after a stop, but nothing is done for them.
                if (_State == 0)
                {
                    int ResourceId = Belsalia.Base.ToInt(Id);
                    int ResourceType = Belsalia.Base.ToInt(_Resources[Id]);
                    // Type 3 is deleted as a file; every other type is treated as a folder.
                    if (ResourceType == 3) ThreadDeleteFile(ResourceId);
                    else ThreadDeleteFolder(ResourceId);
                }
            }
            // Marks completion for callers polling State, whether the loop ran to the end or was
            // stopped.
            _State = 2;
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]文件资源删除完毕");
            _Context.Undo();
            _User.Dispose();
        }

        /// <summary>
        /// Deletes depth first: each subfolder the user can edit is emptied and removed, then each
        /// editable file, then the folder itself. For folder A holding folder B and file f, the
        /// order is B's contents, B, f, then A.
        /// </summary>
        public void ThreadDeleteFolder(int FolderId)
        {
            SDataSet Folders = SqlDbFolder.GetFolders(FolderId, _OwnerId);
            for (int i = 0; i < Folders.RowCount; i++)
            {
                if (_State == 0)
                {
                    // Subfolders without edit permission are left in place and only logged by
                    // display path and name.
                    if (Folders.GetInt(i, "CanEdit") > 0) ThreadDeleteFolder(Folders.GetInt(i, "FolderId"));
                    else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件夹（" + Folders.GetString(i, "DisplayPath") + Folders.GetString(i, "Name") + "）删除权限");
                }
            }
            SDataSet Files = SqlDbFolder.GetFiles(FolderId, _OwnerId);
            for (int i = 0; i < Files.RowCount; i++)
            {
                if (_State == 0)
                {
                    if (Files.GetInt(i, "CanEdit") > 0) ThreadDeleteFile(Files.GetInt(i, "FileId"));
                    else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件（" + Files.GetString(i, "DisplayPath") + Files.GetString(i, "Name") + "）删除权限");
                }
            }
            // The folder delete is attempted even when children were skipped or the job was
            // stopped, and its message is logged either way.
            ResultData TheResultData = Process.Folder.DoDelete(FolderId, _OwnerId, _OwnerIP);
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }

        public void ThreadDeleteFile(int FileId)
        {
            // Files are deleted with the physical path captured at construction, since the request
            // context is not available on this thread.
            ResultData TheResultData = _File.DoDelete(FileId, _OwnerId, _OwnerIP, _PhysicalPath);
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }
    }

    /// <summary>
    /// Moves a set of files and folders into a target storage and folder on a worker thread,
    /// rebuilding folder trees under the new folder ids.
    /// </summary>
    public class ThreadMove
    {
        public int _State;
        public int _OwnerId;
        public int _StorageId;
        public int _FolderId;
        /// <summary>
        /// Taken from SameMode and passed unchanged to every folder and file move.
        /// </summary>
        public bool _Mode;
        public string _OwnerIP;
        public string _PhysicalPath;
        public Hashtable _Resources;
        public ArrayList _Logs;
        public Thread _Main;
        public WindowsIdentity _UserTicket;

        public int State
        {
            set
            {
                _State = value;
            }
            get
            {
                return _State;
            }
        }

        public string Logs
        {
            get
            {
                lock (_Logs.SyncRoot)
                {
                    string Logs = string.Empty;
                    foreach (Object Item in _Logs)
                    {
                        Logs += Item.ToString() + "\r\n";
                    }
                    _Logs.Clear();
                    return Logs;
                }
            }
        }


        /// <summary>
        /// Same setup as ThreadDelete, plus the target storage, target folder and mode used by
        /// every move.
        /// </summary>
        public ThreadMove(int StorageId, int FolderId, bool SameMode, Hashtable Resources)
        {
            _State = 0;
            _Resources = Resources;
            _StorageId = StorageId;
            _FolderId = FolderId;
            _Mode = SameMode;
            _OwnerId = User.GetTicket(false).UserId;
            _OwnerIP = Belsalia.Current.UserAddress;
            _Logs = ArrayList.Synchronized(new ArrayList());
            _PhysicalPath = Belsalia.Current.PhysicalPath;
            _UserTicket = WindowsIdentity.GetCurrent();
            this._Main = new Thread(this.ThreadStart);
            this._Main.Start();
        }

        public void ThreadStart()
        {
            WindowsIdentity _User = new WindowsIdentity(_UserTicket.Token);
            WindowsImpersonationContext _Context = _User.Impersonate();
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]开始移动文件资源");
            foreach (string Id in _Resources.Keys)
            {
                if (_State == 0)
                {
                    int ResourceId = Belsalia.Base.ToInt(Id);
                    int ResourceType = Belsalia.Base.ToInt(_Resources[Id]);
                    // Top-level items go under _FolderId; nested items go under the new folder
                    // created for their parent.
                    if (ResourceType == 3) ThreadMoveFile(ResourceId, _FolderId);
                    else ThreadMoveFolder(ResourceId, _FolderId);
                }
            }
            _State = 2;
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]文件资源移动完毕");
            _Context.Undo();
            _User.Dispose();
        }

        /// <summary>
        /// DoMove returns the new folder id through the ref argument. On Result 0 the children are
        /// read from the old folder id and moved under the new one, then the old folder is deleted;
        /// on failure the children are left alone. Only the move's message is logged.
        /// </summary>
        public void ThreadMoveFolder(int FolderId, int ParentId)
        {
            int NewFolderId = 0;
            ResultData TheResultData = Process.Folder.DoMove(FolderId, _OwnerId, _OwnerIP, _StorageId, ParentId, _Mode, ref NewFolderId);
            if (TheResultData.Result == 0)
            {
                // Children are listed by the original FolderId, so they are found after DoMove has
                // run.
                SDataSet Folders = SqlDbFolder.GetFolders(FolderId, _OwnerId);
                for (int i = 0; i < Folders.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        if (Folders.GetInt(i, "CanEdit") > 0) ThreadMoveFolder(Folders.GetInt(i, "FolderId"), NewFolderId);
                        else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件夹（" + Folders.GetString(i, "DisplayPath") + Folders.GetString(i, "Name") + "）移动权限");
                    }
                }
                SDataSet Files = SqlDbFolder.GetFiles(FolderId, _OwnerId);
                for (int i = 0; i < Files.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        if (Files.GetInt(i, "CanEdit") > 0) ThreadMoveFile(Files.GetInt(i, "FileId"), NewFolderId);
                        else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件（" + Files.GetString(i, "DisplayPath") + Files.GetString(i, "Name") + "）移动权限");
                    }
                }
                // The result of this delete is not logged; the line below logs the move message.
                Process.Folder.DoDelete(FolderId, _OwnerId, _OwnerIP);
            }
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }

        public void ThreadMoveFile(int FileId, int ParentId)
        {
            // Each file moves with the job's storage, mode and physical path into ParentId.
            ResultData TheResultData = _File.DoMove(FileId, _OwnerId, _OwnerIP, _StorageId, ParentId, _Mode, _PhysicalPath);
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }
    }

    /// <summary>
    /// Copies a set of files and folders into a target storage and folder on a worker thread,
    /// recreating folder trees under the new folder ids.
    /// </summary>
    public class ThreadCopy
    {
        public int _State;
        public int _OwnerId;
        public int _StorageId;
        public int _FolderId;
        public bool _Mode;
        public string _OwnerIP;
        public string _PhysicalPath;
        public Hashtable _Resources;
        public ArrayList _Logs;
        public Thread _Main;
        public WindowsIdentity _UserTicket;

        public int State
        {
            set
            {
                _State = value;
            }
            get
            {
                return _State;
            }
        }

        public string Logs
        {
            get
            {
                lock (_Logs.SyncRoot)
                {
                    string Logs = string.Empty;
                    foreach (Object Item in _Logs)
                    {
                        Logs += Item.ToString() + "\r\n";
                    }
                    _Logs.Clear();
                    return Logs;
                }
            }
        }


        /// <summary>
        /// Same setup as ThreadMove; the only difference in behavior is that sources are copied and
        /// never deleted.
        /// </summary>
        public ThreadCopy(int StorageId, int FolderId, bool SameMode, Hashtable Resources)
        {
            _State = 0;
            _Resources = Resources;
            _StorageId = StorageId;
            _FolderId = FolderId;
            _Mode = SameMode;
            _OwnerId = User.GetTicket(false).UserId;
            _OwnerIP = Belsalia.Current.UserAddress;
            _Logs = ArrayList.Synchronized(new ArrayList());
            _PhysicalPath = Belsalia.Current.PhysicalPath;
            _UserTicket = WindowsIdentity.GetCurrent();
            this._Main = new Thread(this.ThreadStart);
            this._Main.Start();
        }

        public void ThreadStart()
        {
            WindowsIdentity _User = new WindowsIdentity(_UserTicket.Token);
            WindowsImpersonationContext _Context = _User.Impersonate();
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]开始复制文件资源");
            foreach (string Id in _Resources.Keys)
            {
                if (_State == 0)
                {
                    int ResourceId = Belsalia.Base.ToInt(Id);
                    int ResourceType = Belsalia.Base.ToInt(_Resources[Id]);
                    if (ResourceType == 3) ThreadCopyFile(ResourceId, _FolderId);
                    else ThreadCopyFolder(ResourceId, _FolderId);
                }
            }
            _State = 2;
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]文件资源复制完毕");
            _Context.Undo();
            _User.Dispose();
        }

        /// <summary>
        /// DoCopy returns the new folder's id through the ref argument, and on Result 0 each
        /// editable subfolder and file of the source is copied under it; on failure only the
        /// message is logged.
        /// </summary>
        public void ThreadCopyFolder(int FolderId, int ParentId)
        {
            int NewFolderId = 0;
            ResultData TheResultData = Process.Folder.DoCopy(FolderId, _OwnerId, _OwnerIP, _StorageId, ParentId, _Mode, ref NewFolderId);
            if (TheResultData.Result == 0)
            {
                SDataSet Folders = SqlDbFolder.GetFolders(FolderId, _OwnerId);
                for (int i = 0; i < Folders.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        // Nested folders recurse with NewFolderId as their parent, so the copied
                        // tree keeps the source's shape.
                        if (Folders.GetInt(i, "CanEdit") > 0) ThreadCopyFolder(Folders.GetInt(i, "FolderId"), NewFolderId);
                        else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件夹（" + Folders.GetString(i, "DisplayPath") + Folders.GetString(i, "Name") + "）复制权限");
                    }
                }
                SDataSet Files = SqlDbFolder.GetFiles(FolderId, _OwnerId);
                for (int i = 0; i < Files.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        if (Files.GetInt(i, "CanEdit") > 0) ThreadCopyFile(Files.GetInt(i, "FileId"), NewFolderId);
                        else _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件（" + Files.GetString(i, "DisplayPath") + Files.GetString(i, "Name") + "）复制权限");
                    }
                }
            }
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }

        public void ThreadCopyFile(int FileId, int ParentId)
        {
            // Each file copies with the job's storage, mode and physical path into ParentId, and
            // its message is logged whether or not it succeeded.
            ResultData TheResultData = _File.DoCopy(FileId, _OwnerId, _OwnerIP, _StorageId, ParentId, _Mode, _PhysicalPath);
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + TheResultData.Message);
        }
    }
}
