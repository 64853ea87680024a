/*
 * Renders the HTML for the dialog boxes by loading an .htm template from Template\Dialog under the
 * site's physical path, filling its $Name$ and R[Name] placeholders, and writing the result
 * straight to the current HTTP response. Simple dialogs fill one template string. List dialogs use
 * a repeater or data-list template: the header is written first, then one filled copy of the item
 * part per data row, then the footer. Record details come from the SqlDb* lookups, and a missing
 * record produces empty or zero fields rather than stopping the output. Every method reads
 * HttpContext.Current and Current, so each must run inside a web request, and DialogResult reuses
 * the Meta template inside a full page shell.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Data;
using System.IO;

using Belsalia;
using Belsalia.Data;
using Belsalia.Component;
using Belsalia.Handler;
using Belsalia.Extand;

namespace Partial
{
    /// <summary>
    /// Has no fields; each static method produces one dialog's markup and keeps nothing between
    /// calls, so callers may invoke them independently and in any order.
    /// </summary>
    public class Dialog
    {
        /// <summary>
        /// Writes the Meta template with $Title$ taken from Setting.Name and $Local$ from
        /// Current.Path; neither value is HTML-encoded here.
        /// </summary>
        public static void Meta()
        {
            string _TemplateFile, _Content;

            // The relative path is concatenated directly onto Current.PhysicalPath, so that value
            // needs a trailing separator for the file path to resolve.
            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\Meta.htm";
            // The second argument is an expiry one hour after the current time, handed to WebCache
            // together with the file path; every template load in this class passes the same
            // one-hour value.
            _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            // StringBuilder.Replace swaps every occurrence of a placeholder, so a token that
            // appears several times in the template is filled everywhere by one call.
            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Title$", Setting.Name);
            _S.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the create-folder dialog for a target location, showing a readable path and
        /// passing the storage id, the folder id and a value from GetVerityId into the form.
        /// </summary>
        public static void FolderCreate(int StorageId, int FolderId)
        {
            DbTicket _DbTicket;
            DbStorage _DbStorage;
            DbFolder _DbFolder;
            string _TemplateFile, _Content, _DisplayPath;

            _DbTicket = Process.User.GetTicket(false);
            _DisplayPath = string.Empty;

            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\FolderCreate.htm";
            _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            // A positive FolderId takes precedence, so StorageId is only looked up when FolderId
            // is zero or less; e.g. StorageId 4 with FolderId 9 shows folder 9's DisplayPath
            // followed by its Name, while StorageId 4 with FolderId 0 shows storage 4's Name
            // followed by ">".
            if (FolderId > 0)
            {
                _DbFolder = SqlDbFolder.Detail(FolderId);
                // A null lookup makes the path a fixed literal message instead of failing, so the
                // dialog still renders.
                _DisplayPath = _DbFolder == null ? "路径不存在或已删除" : _DbFolder.DisplayPath + _DbFolder.Name;
            }
            else
            {
                _DbStorage = SqlDbStorage.Detail(StorageId);
                _DisplayPath = _DbStorage == null ? "路径不存在或已删除" : _DbStorage.Name + ">";
            }

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            // The path is HTML-encoded because it is built from stored folder and storage names;
            // the ids are plain integers and are written without encoding.
            _S.Replace("$Path$", HttpUtility.HtmlEncode(_DisplayPath));
            _S.Replace("$StorageId$", StorageId.ToString());
            _S.Replace("$FolderId$", FolderId.ToString());
            // A fresh value is requested from Process.Common.GetVerityId on every render of this
            // dialog.
            _S.Replace("$VerityId$", Process.Common.GetVerityId());

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Streams a folder picker for moving resources. At the top level it lists the user's
        /// storages; inside a storage it writes a go-up row followed by the subfolders of FolderId,
        /// sorted by name. ResourcesId, ResourcesType and SameMode are carried into the header and
        /// into every row.
        /// </summary>
        public static void FolderQueryMove(int StorageId, int FolderId, string ResourcesId, string ResourcesType, int SameMode)
        {
            DbTicket _DbTicket;
            SDataSet _Ds, _Ds2;
            DbFolder _DbFolder;

            StringBuilder _S;
            string _TemplateFile;
            int _U;
            TemplateRepeater _TemplateRepeater;

            _DbTicket = Process.User.GetTicket(false);

            // Base.GetStrings turns ResourcesType into separate entries; if any entry equals "2",
            // _CanCreate switches each row's enable check from the CanWrite column to the
            // CanCreate column.
            string[] _Types = Base.GetStrings(ResourcesType);

            bool _CanCreate = Array.IndexOf(_Types, "2") >= 0;

            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\FolderQueryMove.htm";
            _TemplateRepeater = WebCache.GetTemplateRepeater(_TemplateFile, DateTime.Now.AddHours(1));

            // The header placeholders are filled and the header is written before any rows, so the
            // output follows the template's header, items, footer order.
            _TemplateRepeater.Header.Replace("$Local$", Current.Path);
            _TemplateRepeater.Header.Replace("$SameMode$", SameMode.ToString());
            _TemplateRepeater.Header.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _TemplateRepeater.Header.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_TemplateRepeater.Header.ToString());

            // StorageId above zero means the picker is inside a storage; zero or less shows the
            // list of storages instead.
            if (StorageId > 0)
            {
                _DbFolder = SqlDbFolder.Detail(FolderId);

                // Each row starts from a fresh copy of the item template, so filling one row never
                // uses up the placeholders the next row needs.
                _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                _S.Replace("$Local$", Current.Path);
                _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                // The first row is the go-up entry. Its R[Disabled] slot receives an inline
                // display:none style instead of the word disabled, so the element carrying that
                // slot is hidden for this row.
                _S.Replace("R[Icon]", "Template/Image/tree_folder_up.gif");
                // Go-up target: with FolderId above zero it keeps the storage and uses the
                // folder's ParentId, e.g. StorageId 5 with FolderId 12 whose ParentId is 7 gives 5
                // and 7. With FolderId zero it gives storage 0 and folder 0, which lands in the
                // storage-list branch below.
                _S.Replace("R[StorageId]", FolderId > 0 ? StorageId.ToString() : "0");
                // A folder that no longer exists yields folder "0", sending the go-up row to
                // folder 0 of the same storage.
                _S.Replace("R[FolderId]", FolderId > 0 ? (_DbFolder == null ? "0" : _DbFolder.ParentId.ToString()) : "0");
                _S.Replace("R[Name]", "返回上级目录");
                _S.Replace("R[OwnerName]", "");
                _S.Replace("R[Disabled]", "style=\"display:none;\"");
                _S.Replace("R[Css]", "normal");

                HttpContext.Current.Response.Write(_S.ToString());

                // Fetches the folders under FolderId in StorageId for the ticket's user, ordered
                // by "Name Asc".
                _Ds = SqlDbFolder.List(_DbTicket.UserId, 0, string.Empty, StorageId, FolderId, 1, "Name Asc");

                // With no matching folders only the go-up row is written between header and
                // footer.
                for (_U = 0; _U < _Ds.RowCount; _U++)
                {
                    _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                    _S.Replace("$Local$", Current.Path);
                    _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                    _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                    _S.Replace("R[Icon]", "Template/Image/tree_folder_close.gif");
                    _S.Replace("R[StorageId]", _Ds.GetString(_U, "StorageId"));
                    _S.Replace("R[FolderId]", _Ds.GetString(_U, "FolderId"));
                    _S.Replace("R[Name]", HttpUtility.HtmlEncode(_Ds.GetString(_U, "Name")));
                    _S.Replace("R[OwnerName]", HttpUtility.HtmlEncode(_Ds.GetString(_U, "OwnerName")));
                    // Nested choice: when _CanCreate is true a row is enabled only if its
                    // CanCreate is above zero, otherwise only if its CanWrite is above zero. E.g.
                    // _CanCreate true with CanCreate 0 and CanWrite 1 gives "disabled".
                    _S.Replace("R[Disabled]", _CanCreate ? _Ds.GetInt(_U, "CanCreate") > 0 ? "" : "disabled" : _Ds.GetInt(_U, "CanWrite") > 0 ? "" : "disabled");
                    // CanRead only switches the row's CSS class between "normal" and "disabled",
                    // separately from the R[Disabled] choice above.
                    _S.Replace("R[Css]", _Ds.GetInt(_U, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(_S.ToString());
                }
            }
            else
            {
                // The storages listed are those returned for the ticket's user.
                _Ds2 = SqlDbStorage.List(_DbTicket.UserId);

                for (_U = 0; _U < _Ds2.RowCount; _U++)
                {
                    _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                    _S.Replace("$Local$", Current.Path);
                    _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                    _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                    _S.Replace("R[Icon]", "Template/Image/tree_storage.gif");
                    _S.Replace("R[StorageId]", _Ds2.GetString(_U, "StorageId"));
                    // Each storage row gets folder id "0", so it addresses the root of that
                    // storage.
                    _S.Replace("R[FolderId]", "0");
                    _S.Replace("R[Name]", HttpUtility.HtmlEncode(_Ds2.GetString(_U, "Name")));
                    _S.Replace("R[OwnerName]", HttpUtility.HtmlEncode(_Ds2.GetString(_U, "OwnerName")));
                    // Same enable rule as the folder rows, applied to the storage row's CanCreate
                    // and CanWrite columns.
                    _S.Replace("R[Disabled]", _CanCreate ? _Ds2.GetInt(_U, "CanCreate") > 0 ? "" : "disabled" : _Ds2.GetInt(_U, "CanWrite") > 0 ? "" : "disabled");
                    _S.Replace("R[Css]", _Ds2.GetInt(_U, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(_S.ToString());
                }
            }

            // The footer is filled and written only after all rows, closing the list.
            _TemplateRepeater.Footer.Replace("$SameMode$", SameMode.ToString());
            _TemplateRepeater.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_TemplateRepeater.Footer.ToString());
        }

        /// <summary>
        /// Renders the folder picker for copying resources; the steps and row rules match
        /// FolderQueryMove, and only the FolderQueryCopy template file differs.
        /// </summary>
        public static void FolderQueryCopy(int StorageId, int FolderId, string ResourcesId, string ResourcesType, int SameMode)
        {
            DbTicket _DbTicket;
            SDataSet _Ds, _Ds2;
            DbFolder _DbFolder;

            StringBuilder _S;
            string _TemplateFile;
            int _U;
            TemplateRepeater _TemplateRepeater;

            _DbTicket = Process.User.GetTicket(false);

            string[] _Types = Base.GetStrings(ResourcesType);

            // As in the move picker, an entry "2" in ResourcesType makes rows check CanCreate
            // instead of CanWrite.
            bool _CanCreate = Array.IndexOf(_Types, "2") >= 0;

            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\FolderQueryCopy.htm";
            _TemplateRepeater = WebCache.GetTemplateRepeater(_TemplateFile, DateTime.Now.AddHours(1));

            _TemplateRepeater.Header.Replace("$Local$", Current.Path);
            _TemplateRepeater.Header.Replace("$SameMode$", SameMode.ToString());
            _TemplateRepeater.Header.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _TemplateRepeater.Header.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_TemplateRepeater.Header.ToString());

            // StorageId above zero lists subfolders with a go-up row; otherwise the user's
            // storages are listed.
            if (StorageId > 0)
            {
                _DbFolder = SqlDbFolder.Detail(FolderId);

                _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                _S.Replace("$Local$", Current.Path);
                _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                _S.Replace("R[Icon]", "Template/Image/tree_folder_up.gif");
                // Go-up target traced the same way: FolderId 12 with ParentId 7 in storage 5 gives
                // 5 and 7, and FolderId 0 gives 0 and 0.
                _S.Replace("R[StorageId]", FolderId > 0 ? StorageId.ToString() : "0");
                _S.Replace("R[FolderId]", FolderId > 0 ? (_DbFolder == null ? "0" : _DbFolder.ParentId.ToString()) : "0");
                _S.Replace("R[Name]", "返回上级目录");
                _S.Replace("R[OwnerName]", "");
                _S.Replace("R[Disabled]", "style=\"display:none;\"");
                _S.Replace("R[Css]", "normal");

                HttpContext.Current.Response.Write(_S.ToString());

                // Subfolders of FolderId for the ticket's user, ordered by name.
                _Ds = SqlDbFolder.List(_DbTicket.UserId, 0, string.Empty, StorageId, FolderId, 1, "Name Asc");

                for (_U = 0; _U < _Ds.RowCount; _U++)
                {
                    _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                    _S.Replace("$Local$", Current.Path);
                    _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                    _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                    _S.Replace("R[Icon]", "Template/Image/tree_folder_close.gif");
                    _S.Replace("R[StorageId]", _Ds.GetString(_U, "StorageId"));
                    _S.Replace("R[FolderId]", _Ds.GetString(_U, "FolderId"));
                    _S.Replace("R[Name]", HttpUtility.HtmlEncode(_Ds.GetString(_U, "Name")));
                    _S.Replace("R[OwnerName]", HttpUtility.HtmlEncode(_Ds.GetString(_U, "OwnerName")));
                    // E.g. _CanCreate false with CanWrite 0 gives "disabled" regardless of
                    // CanCreate.
                    _S.Replace("R[Disabled]", _CanCreate ? _Ds.GetInt(_U, "CanCreate") > 0 ? "" : "disabled" : _Ds.GetInt(_U, "CanWrite") > 0 ? "" : "disabled");
                    _S.Replace("R[Css]", _Ds.GetInt(_U, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(_S.ToString());
                }
            }
            else
            {
                // Top level: one row per storage returned for the user, each pointing at folder
                // "0".
                _Ds2 = SqlDbStorage.List(_DbTicket.UserId);

                for (_U = 0; _U < _Ds2.RowCount; _U++)
                {
                    _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                    _S.Replace("$Local$", Current.Path);
                    _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
                    _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

                    _S.Replace("R[Icon]", "Template/Image/tree_storage.gif");
                    _S.Replace("R[StorageId]", _Ds2.GetString(_U, "StorageId"));
                    _S.Replace("R[FolderId]", "0");
                    _S.Replace("R[Name]", HttpUtility.HtmlEncode(_Ds2.GetString(_U, "Name")));
                    _S.Replace("R[OwnerName]", HttpUtility.HtmlEncode(_Ds2.GetString(_U, "OwnerName")));
                    _S.Replace("R[Disabled]", _CanCreate ? _Ds2.GetInt(_U, "CanCreate") > 0 ? "" : "disabled" : _Ds2.GetInt(_U, "CanWrite") > 0 ? "" : "disabled");
                    _S.Replace("R[Css]", _Ds2.GetInt(_U, "CanRead") > 0 ? "normal" : "disabled");

                    HttpContext.Current.Response.Write(_S.ToString());
                }
            }

            _TemplateRepeater.Footer.Replace("$SameMode$", SameMode.ToString());
            _TemplateRepeater.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_TemplateRepeater.Footer.ToString());
        }

        /// <summary>
        /// Renders the rename prompt, passing the HTML-encoded ResourcesId and ResourcesType
        /// strings into the form.
        /// </summary>
        public static void QueryRename(string ResourcesId, string ResourcesType)
        {
            DbTicket _DbTicket;
            string _TemplateFile, _Content;

            _DbTicket = Process.User.GetTicket(false);

            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\QueryRename.htm";
            _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);
            _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the upload dialog for a target location; the path is resolved exactly as in
        /// FolderCreate.
        /// </summary>
        public static void FileUpload(int StorageId, int FolderId)
        {
            DbTicket _DbTicket;
            DbStorage _DbStorage;
            DbFolder _DbFolder;
            string _TemplateFile, _Content, _DisplayPath;

            _DbTicket = Process.User.GetTicket(false);
            _DisplayPath = string.Empty;

            _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\FileUpload.htm";
            _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            // A positive FolderId shows the folder's DisplayPath plus Name; otherwise the storage
            // Name plus ">" is shown.
            if (FolderId > 0)
            {
                _DbFolder = SqlDbFolder.Detail(FolderId);
                // A missing folder or storage gives the fixed literal message rather than an
                // exception.
                _DisplayPath = _DbFolder == null ? "路径不存在或已删除" : _DbFolder.DisplayPath + _DbFolder.Name;
            }
            else
            {
                _DbStorage = SqlDbStorage.Detail(StorageId);
                _DisplayPath = _DbStorage == null ? "路径不存在或已删除" : _DbStorage.Name + ">";
            }

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$Path$", HttpUtility.HtmlEncode(_DisplayPath));
            _S.Replace("$StorageId$", StorageId.ToString());
            _S.Replace("$FolderId$", FolderId.ToString());
            // Filled from GetVerityId on each render, as in the create-folder dialog.
            _S.Replace("$VerityId$", Process.Common.GetVerityId());

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the properties dialog for one resource. ResourceType 3 is treated as a file; any
        /// other value is treated as a folder.
        /// </summary>
        public static void ResourceDetail(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceDetail.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            if (ResourceType == 3)
            {
                // A null file leaves every record-derived field empty, while $ResourceId$ and
                // $ResourceType$ still echo the inputs.
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                if (_DbFile != null)
                {
                    // Records a view of the file only when it exists.
                    Process.Log.Append(_DbFile.Name, "浏览文件（" + _DbFile.Name + "）", _DbTicket.UserId, Current.UserAddress, ResourceId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
                }

                _S.Replace("$Local$", Current.Path);

                _S.Replace("$ResourceId$", ResourceId.ToString());
                _S.Replace("$ResourceType$", ResourceType.ToString());
                _S.Replace("$StorageId$", _DbFile == null ? "" : _DbFile.StorageId.ToString());
                _S.Replace("$Name$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.Name));
                _S.Replace("$Remark$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.Remark));
                _S.Replace("$OwnerId$", _DbFile == null ? "" : _DbFile.OwnerId.ToString());
                _S.Replace("$OwnerName$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.OwnerName));
                _S.Replace("$DisplayPath$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.DisplayPath));
                // Base.ToSize converts the stored Length into display text.
                _S.Replace("$LengthName$", _DbFile == null ? "" : Base.ToSize(_DbFile.Length));
                _S.Replace("$DisplayCount$", _DbFile == null ? "" : _DbFile.DisplayCount.ToString());
                _S.Replace("$DownloadCount$", _DbFile == null ? "" : _DbFile.DownloadCount.ToString());
                _S.Replace("$TopicCount$", _DbFile == null ? "" : _DbFile.TopicCount.ToString());
                _S.Replace("$VouchCount$", _DbFile == null ? "" : _DbFile.VouchCount.ToString());
                // When Base.IsNull reports no thumbnail, the path is built from the extension,
                // e.g. Extension "pdf" gives "Template/Image/ExtensionBig/pdf.gif"; either way the
                // resulting URL is HTML-encoded.
                _S.Replace("$ThumbUrl$", _DbFile == null ? "" : HttpUtility.HtmlEncode(Base.IsNull(_DbFile.Thumb) ? "Template/Image/ExtensionBig/" + _DbFile.Extension + ".gif" : _DbFile.Thumb));
                // First and Last use a fixed 24-hour pattern, so the hour is written from 00 to
                // 23.
                _S.Replace("$First$", _DbFile == null ? "" : _DbFile.First.ToString("yyyy-MM-dd HH:mm:ss"));
                _S.Replace("$Last$", _DbFile == null ? "" : _DbFile.Last.ToString("yyyy-MM-dd HH:mm:ss"));
                // Files show the topic section by emptying $TopicDisplay$, while folders hide it
                // with an inline display:none style.
                _S.Replace("$TopicDisplay$", "");
            }
            else
            {
                // Unlike the file branch, no log entry is appended for folders.
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _S.Replace("$Local$", Current.Path);

                _S.Replace("$ResourceId$", ResourceId.ToString());
                _S.Replace("$ResourceType$", ResourceType.ToString());
                _S.Replace("$StorageId$", _DbFolder == null ? "" : _DbFolder.StorageId.ToString());
                _S.Replace("$Name$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.Name));
                _S.Replace("$Remark$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.Remark));
                _S.Replace("$OwnerName$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.OwnerName));
                _S.Replace("$DisplayPath$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.DisplayPath));
                // For a folder the size shown comes from Used, and the four counters have no
                // folder values, so they are blanked.
                _S.Replace("$LengthName$", _DbFolder == null ? "" : Base.ToSize(_DbFolder.Used));
                _S.Replace("$DisplayCount$", "");
                _S.Replace("$DownloadCount$", "");
                _S.Replace("$TopicCount$", "");
                _S.Replace("$VouchCount$", "");
                // Folders always get the fixed folder icon, even when the folder is not found.
                _S.Replace("$ThumbUrl$", "Template/Image/ExtensionBig/folder.gif");
                _S.Replace("$First$", _DbFolder == null ? "" : _DbFolder.First.ToString("yyyy-MM-dd HH:mm:ss"));
                _S.Replace("$Last$", _DbFolder == null ? "" : _DbFolder.Last.ToString("yyyy-MM-dd HH:mm:ss"));
                _S.Replace("$TopicDisplay$", "style=\"display:none;\"");
            }

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the tag editor: a header with the resource ids, storage id and Control.Result(),
        /// one row per tag returned by Process._File.GetTags, then the footer.
        /// </summary>
        public static void ResourceTag(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            // Tags are loaded by ResourceId alone, before the type is checked, so the same lookup
            // runs for files and folders.
            SHashTable _Tags = Process._File.GetTags(ResourceId);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceTag.htm";
            TemplateRepeater _TemplateRepeater = WebCache.GetTemplateRepeater(_TemplateFile, DateTime.Now.AddHours(1));

            _TemplateRepeater.Header.Replace("$Local$", Current.Path);

            _TemplateRepeater.Header.Replace("$ResourceId$", ResourceId.ToString());
            _TemplateRepeater.Header.Replace("$ResourceType$", ResourceType.ToString());
            // The Control.Result() output is inserted into the header without encoding.
            _TemplateRepeater.Header.Replace("$Result$", Control.Result());

            if (ResourceType == 3)
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                // A missing file or folder gives storage id "0" here, where ResourceDetail uses an
                // empty string.
                _TemplateRepeater.Header.Replace("$StorageId$", _DbFile == null ? "0" : _DbFile.StorageId.ToString());
                _TemplateRepeater.Header.Replace("$TopicDisplay$", "");
            }
            else
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _TemplateRepeater.Header.Replace("$StorageId$", _DbFolder == null ? "0" : _DbFolder.StorageId.ToString());
                // Folders hide the topic section in the header, matching ResourceDetail.
                _TemplateRepeater.Header.Replace("$TopicDisplay$", "style=\"display:none;\"");
            }

            HttpContext.Current.Response.Write(_TemplateRepeater.Header.ToString());

            // Each key becomes one row, with its name and its value both HTML-encoded; rows follow
            // the table's key enumeration order, and an empty table writes only the header and
            // footer.
            foreach (string _Name in _Tags.Keys)
            {
                StringBuilder _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                _S.Replace("$Local$", Current.Path);

                _S.Replace("R[Name]", HttpUtility.HtmlEncode(_Name));
                _S.Replace("R[Value]", HttpUtility.HtmlEncode(_Tags.GetString(_Name)));

                HttpContext.Current.Response.Write(_S.ToString());
            }

            _TemplateRepeater.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_TemplateRepeater.Footer.ToString());
        }

        /// <summary>
        /// Renders a resource's history: the header as in ResourceTag, then one row per log entry
        /// from SqlDbLog.List, then the footer.
        /// </summary>
        public static void ResourceLog(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            // The type filter passed is ResourceType plus six, e.g. a file (3) is queried with 9
            // and type 2 with 8.
            SDataSet _Logs = SqlDbLog.List(0, null, ResourceId, ResourceType + 6, 0, null, null, 0, 1, 12);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceLog.htm";
            TemplateRepeater _TemplateRepeater = WebCache.GetTemplateRepeater(_TemplateFile, DateTime.Now.AddHours(1));

            _TemplateRepeater.Header.Replace("$Local$", Current.Path);

            _TemplateRepeater.Header.Replace("$ResourceId$", ResourceId.ToString());
            _TemplateRepeater.Header.Replace("$ResourceType$", ResourceType.ToString());

            if (ResourceType == 3)
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _TemplateRepeater.Header.Replace("$StorageId$", _DbFile == null ? "0" : _DbFile.StorageId.ToString());
                _TemplateRepeater.Header.Replace("$TopicDisplay$", "");
            }
            else
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _TemplateRepeater.Header.Replace("$StorageId$", _DbFolder == null ? "0" : _DbFolder.StorageId.ToString());
                _TemplateRepeater.Header.Replace("$TopicDisplay$", "style=\"display:none;\"");
            }

            // The header is written once the storage id and topic visibility are set, and before
            // any log rows.
            HttpContext.Current.Response.Write(_TemplateRepeater.Header.ToString());

            for (int _U = 0; _U < _Logs.RowCount; _U++)
            {
                StringBuilder _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                _S.Replace("$Local$", Current.Path);

                // Rows are filled generically: every column of the first table becomes an
                // R[ColumnName] placeholder holding its encoded value, so the template must use
                // the exact column names, and a placeholder with no matching column stays in the
                // output as literal text.
                for (int _V = 0; _V < _Logs.Tables[0].Columns.Count; _V++)
                {
                    _S.Replace("R[" + _Logs.Tables[0].Columns[_V].ColumnName + "]", HttpUtility.HtmlEncode(_Logs.GetString(_U, _Logs.Tables[0].Columns[_V].ColumnName)));
                }

                HttpContext.Current.Response.Write(_S.ToString());
            }

            _TemplateRepeater.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_TemplateRepeater.Footer.ToString());
        }

        /// <summary>
        /// Renders one page of discussion topics. The header enables or disables the post and vote
        /// controls, each row gets a remove icon when the user may delete it, and the footer
        /// carries paging links.
        /// </summary>
        public static void ResourceTopic(int ResourceId, int ResourceType, int PageId, int PageSize)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);
            // Looks up the current user's permission entry on this resource. It may be null, and
            // the null case is handled where the remove icon is chosen below.
            DbPopem _DbPopem = SqlDbPopem.Exists(_DbTicket.UserId, ResourceId, ResourceType);

            // Only files are queried by their own id; for any other type the id passed is 0.
            SDataSet _Topics = SqlDbFile.GetTopics(ResourceType == 3 ? ResourceId : 0, PageId, PageSize);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceTopic.htm";
            // A TemplateDataList is used, and its Header, Item and Footer parts are filled and
            // written in the same order as a repeater's.
            TemplateDataList _TemplateDataList = WebCache.GetTemplateDataList(_TemplateFile, DateTime.Now.AddHours(1));

            _TemplateDataList.Header.Replace("$Local$", Current.Path);

            _TemplateDataList.Header.Replace("$ResourceId$", ResourceId.ToString());
            _TemplateDataList.Header.Replace("$ResourceType$", ResourceType.ToString());
            _TemplateDataList.Header.Replace("$Result$", Control.Result());

            if (ResourceType == 3)
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _TemplateDataList.Header.Replace("$StorageId$", _DbFile == null ? "0" : _DbFile.StorageId.ToString());
                // A missing file shows "0" votes; folders leave the count blank.
                _TemplateDataList.Header.Replace("$VouchCount$", _DbFile == null ? "0" : _DbFile.VouchCount.ToString());

                // Posting is enabled only when the ticket has a positive UserId, the file exists
                // and its Topic flag is set; failing any of these gives "disabled". E.g. a ticket
                // with UserId 0 always gets "disabled".
                _TemplateDataList.Header.Replace("$PostDisabled$", _DbTicket.UserId > 0 ? (_DbFile == null ? "disabled" : (_DbFile.Topic ? "" : "disabled")) : "disabled");
                // Voting uses the same three tests, with the file's Vote flag in place of Topic.
                _TemplateDataList.Header.Replace("$VoteDisabled$", _DbTicket.UserId > 0 ? (_DbFile == null ? "disabled" : (_DbFile.Vote ? "" : "disabled")) : "disabled");
            }
            else
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _TemplateDataList.Header.Replace("$StorageId$", _DbFolder == null ? "0" : _DbFolder.StorageId.ToString());
                _TemplateDataList.Header.Replace("$VouchCount$", "");

                // Folders never allow posting or voting.
                _TemplateDataList.Header.Replace("$PostDisabled$", "disabled");
                _TemplateDataList.Header.Replace("$VoteDisabled$", "disabled");
            }

            HttpContext.Current.Response.Write(_TemplateDataList.Header.ToString());

            for (int _U = 0; _U < _Topics.RowCount; _U++)
            {
                StringBuilder _S = new StringBuilder(_TemplateDataList.Item.ToString());

                _S.Replace("$Local$", Current.Path);
                _S.Replace("$ResourceId$", ResourceId.ToString());
                _S.Replace("$ResourceType$", ResourceType.ToString());

                // Remove is offered to a logged-in user who owns the topic, or to anyone whose
                // permission entry grants PopemEdit. E.g. UserId 8 viewing a topic with OwnerId 8
                // gets the icon even with no entry; UserId 0 never matches an owner.
                if ((_DbTicket.UserId > 0 && _DbTicket.UserId == _Topics.GetInt(_U, "OwnerId")) || (_DbPopem != null && _DbPopem.PopemEdit))
                {
                    // The icon markup is inserted raw, so it is built here from Current.Path
                    // rather than encoded.
                    _S.Replace("R[Remove]", "<img src=\"" + Current.Path + "Template/Image/icon_action_remove.gif\" align=\"absmiddle\" />");
                }
                else
                {
                    _S.Replace("R[Remove]", "");
                }

                // R[Remove] is filled before this loop, so a column value cannot take that slot.
                for (int _V = 0; _V < _Topics.Tables[0].Columns.Count; _V++)
                {
                    _S.Replace("R[" + _Topics.Tables[0].Columns[_V].ColumnName + "]", HttpUtility.HtmlEncode(_Topics.GetString(_U, _Topics.Tables[0].Columns[_V].ColumnName)));
                }

                HttpContext.Current.Response.Write(_S.ToString());
            }

            _TemplateDataList.Footer.Replace("$Local$", Current.Path);
            // Control.Pages receives the page data from _Topics.GetPages for PageId and PageSize,
            // the current PageId and the parameter name "PageId" used in the links.
            _TemplateDataList.Footer.Replace("$Pages$", Control.Pages(_Topics.GetPages(PageId, PageSize), PageId, "PageId", PageMode.Link));

            HttpContext.Current.Response.Write(_TemplateDataList.Footer.ToString());
        }

        /// <summary>
        /// Renders a single topic fetched by TopicId with SqlDbFile.GetTopic; a missing topic
        /// leaves name, remark, owner and time empty.
        /// </summary>
        public static void ResourceTopicDetail(int ResourceId, int ResourceType, int TopicId)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            SHashTable _Topic = SqlDbFile.GetTopic(TopicId);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceTopicDetail.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());
            _S.Replace("$Name$", _Topic == null ? "" : HttpUtility.HtmlEncode(_Topic.GetString("Name")));
            // The remark goes through Base.ToHTML instead of HtmlEncode, so that helper alone
            // decides what markup reaches the page.
            _S.Replace("$Remark$", _Topic == null ? "" : Base.ToHTML(_Topic.GetString("Remark")));
            _S.Replace("$OwnerName$", _Topic == null ? "" : HttpUtility.HtmlEncode(_Topic.GetString("OwnerName")));
            // First is read as a string from the table and encoded as it is, with no date
            // formatting applied here.
            _S.Replace("$First$", _Topic == null ? "" : HttpUtility.HtmlEncode(_Topic.GetString("First")));

            // Here ResourceType 2 selects a folder and every other value selects a file, whereas
            // ResourceDetail tests for 3 as the file case.
            if (ResourceType == 2)
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _S.Replace("$StorageId$", _DbFolder == null ? "" : _DbFolder.StorageId.ToString());
            }
            else
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _S.Replace("$StorageId$", _DbFile == null ? "" : _DbFile.StorageId.ToString());
            }

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the new-topic form, filling only the ids and the storage id, which is looked up
        /// with the same 2-means-folder rule.
        /// </summary>
        public static void ResourceTopicPost(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceTopicPost.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());

            if (ResourceType == 2)
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _S.Replace("$StorageId$", _DbFolder == null ? "" : _DbFolder.StorageId.ToString());
            }
            else
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _S.Replace("$StorageId$", _DbFile == null ? "" : _DbFile.StorageId.ToString());
            }

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the edit form for a resource's name and remark; for files it also fills the
        /// Topic and Vote flags and shows the update section.
        /// </summary>
        public static void ResourceEdit(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceEdit.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());

            if (ResourceType == 2)
            {
                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _S.Replace("$Name$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.Name));
                _S.Replace("$Remark$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.Remark));
                _S.Replace("$Topic$", "");
                _S.Replace("$Vote$", "");
                // Folders hide the update section with an inline style and leave both flags blank.
                _S.Replace("$UpdateDisplay$", "style=\"display:none;\"");
            }
            else
            {
                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _S.Replace("$Name$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.Name));
                _S.Replace("$Remark$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.Remark));
                // Flags become "1" when set and an empty string otherwise, so the template sees a
                // blank both for a false flag and for a missing file.
                _S.Replace("$Topic$", _DbFile == null ? "" : (_DbFile.Topic ? "1" : ""));
                _S.Replace("$Vote$", _DbFile == null ? "" : (_DbFile.Vote ? "1" : ""));
                _S.Replace("$UpdateDisplay$", "");
            }

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the replace-file form. The file is looked up by ResourceId without checking
        /// ResourceType, and only its extension is used.
        /// </summary>
        public static void ResourceUpdate(int ResourceId, int ResourceType)
        {
            DbFile _DbFile = SqlDbFile.Detail(ResourceId);
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceUpdate.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());
            // A missing file gives an empty extension.
            if (_DbFile == null)
            {
                _S.Replace("$Extension$", string.Empty);
            }
            else
            {
                _S.Replace("$Extension$", HttpUtility.HtmlEncode(_DbFile.Extension));
            }
            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the permission list for a resource: one row per entry from SqlDbPopem.List, with
        /// each row styled by whether it is locked.
        /// </summary>
        public static void ResourcePopem(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourcePopem.htm";
            TemplateRepeater _TemplateRepeater = WebCache.GetTemplateRepeater(_TemplateFile, DateTime.Now.AddHours(1));

            _TemplateRepeater.Header.Replace("$Local$", Current.Path);

            SDataSet _Popems;

            if (ResourceType == 2)
            {
                // The list is requested with a literal 2 here and 3 below, so any ResourceType
                // other than 2 is listed as type 3.
                _Popems = SqlDbPopem.List(ResourceId, 2);

                DbFolder _DbFolder = SqlDbFolder.Detail(ResourceId);

                _TemplateRepeater.Header.Replace("$Name$", _DbFolder == null ? "" : HttpUtility.HtmlEncode(_DbFolder.Name));
                _TemplateRepeater.Header.Replace("$UpdateDisplay$", "style=\"display:none;\"");
            }
            else
            {
                _Popems = SqlDbPopem.List(ResourceId, 3);

                DbFile _DbFile = SqlDbFile.Detail(ResourceId);

                _TemplateRepeater.Header.Replace("$Name$", _DbFile == null ? "" : HttpUtility.HtmlEncode(_DbFile.Name));
                _TemplateRepeater.Header.Replace("$UpdateDisplay$", "");
            }

            _TemplateRepeater.Header.Replace("$ResourceId$", ResourceId.ToString());
            _TemplateRepeater.Header.Replace("$ResourceType$", ResourceType.ToString());
            // Control.Result() is inserted unencoded, after the type-specific placeholders are
            // filled.
            _TemplateRepeater.Header.Replace("$Result$", Control.Result());

            HttpContext.Current.Response.Write(_TemplateRepeater.Header.ToString());

            for (int _U = 0; _U < _Popems.RowCount; _U++)
            {
                StringBuilder _S = new StringBuilder(_TemplateRepeater.Item.ToString());

                _S.Replace("$Local$", Current.Path);

                // Manager tickets always get "normal". Other tickets get "disabled" for a row
                // whose Lock is above zero, e.g. Lock 1 with a non-manager gives "disabled", while
                // Lock 1 with a manager gives "normal".
                _S.Replace("R[TdCss]", _DbTicket.Type == (int)DbOwner.Manager ? "normal" : _Popems.GetInt(_U, "Lock") > 0 ? "disabled" : "normal");

                // R[TdCss] is filled first; the remaining R[ColumnName] slots are filled
                // generically from every column, encoded.
                for (int _V = 0; _V < _Popems.Tables[0].Columns.Count; _V++)
                {
                    _S.Replace("R[" + _Popems.Tables[0].Columns[_V].ColumnName + "]", HttpUtility.HtmlEncode(_Popems.GetString(_U, _Popems.Tables[0].Columns[_V].ColumnName)));
                }

                HttpContext.Current.Response.Write(_S.ToString());
            }

            _TemplateRepeater.Footer.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(_TemplateRepeater.Footer.ToString());
        }

        /// <summary>
        /// Renders the add-permission form; the update section is shown only when ResourceType is
        /// 3.
        /// </summary>
        public static void ResourcePopemAdd(int ResourceId, int ResourceType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourcePopemAdd.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());
            _S.Replace("$UpdateDisplay$", ResourceType == 3 ? "" : "style=\"display:none;\"");

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the edit form for one permission entry, identified by owner id and type together
        /// with resource id and type.
        /// </summary>
        public static void ResourcePopemEdit(int ResourceId, int ResourceType, int OwnerId, int OwnerType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourcePopemEdit.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$ResourceId$", ResourceId.ToString());
            _S.Replace("$ResourceType$", ResourceType.ToString());
            _S.Replace("$UpdateDisplay$", ResourceType == 3 ? "" : "style=\"display:none;\"");

            DbPopem _DbPopem = SqlDbPopem.Detail(OwnerId, OwnerType, ResourceId, ResourceType);

            // With no entry, the owner ids become "0" and every flag an empty string, which
            // differs from the "0" written for an existing entry's unset flag.
            if (_DbPopem == null)
            {
                _S.Replace("$OwnerId$", "0");
                _S.Replace("$OwnerType$", "0");
                _S.Replace("$OwnerName$", "");
                _S.Replace("$OwnerTypeName$", "");
                _S.Replace("$PopemCreate$", string.Empty);
                _S.Replace("$PopemWrite$", string.Empty);
                _S.Replace("$PopemEdit$", string.Empty);
                _S.Replace("$PopemRead$", string.Empty);
                _S.Replace("$PopemDownload$", string.Empty);
            }
            else
            {
                _S.Replace("$OwnerId$", _DbPopem.OwnerId.ToString());
                _S.Replace("$OwnerType$", _DbPopem.OwnerType.ToString());
                _S.Replace("$OwnerName$", HttpUtility.HtmlEncode(_DbPopem.OwnerName));
                _S.Replace("$OwnerTypeName$", HttpUtility.HtmlEncode(_DbPopem.OwnerTypeName));
                // Each permission flag of an existing entry is written as "1" or "0".
                _S.Replace("$PopemCreate$", _DbPopem.PopemCreate ? "1" : "0");
                _S.Replace("$PopemWrite$", _DbPopem.PopemWrite ? "1" : "0");
                _S.Replace("$PopemEdit$", _DbPopem.PopemEdit ? "1" : "0");
                _S.Replace("$PopemRead$", _DbPopem.PopemRead ? "1" : "0");
                _S.Replace("$PopemDownload$", _DbPopem.PopemDownload ? "1" : "0");
            }

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the move confirmation, passing the target storage and folder ids, SameMode and
        /// the encoded resource lists into the form.
        /// </summary>
        public static void ResourceMove(int StorageId, int FolderId, string ResourcesId, string ResourcesType, int SameMode)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceMove.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$SameMode$", SameMode.ToString());
            _S.Replace("$StorageId$", StorageId.ToString());
            _S.Replace("$FolderId$", FolderId.ToString());
            _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the copy confirmation with the same fields as ResourceMove, using the
        /// ResourceCopy template.
        /// </summary>
        public static void ResourceCopy(int StorageId, int FolderId, string ResourcesId, string ResourcesType, int SameMode)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceCopy.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$SameMode$", SameMode.ToString());
            _S.Replace("$StorageId$", StorageId.ToString());
            _S.Replace("$FolderId$", FolderId.ToString());
            _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the rename form, with the proposed Name HTML-encoded and Numeric and FolderMode
        /// written as integers.
        /// </summary>
        public static void ResourceRename(string Name, int Numeric, int FolderMode, string ResourcesId, string ResourcesType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceRename.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);

            _S.Replace("$Name$", HttpUtility.HtmlEncode(Name));
            _S.Replace("$Numeric$", Numeric.ToString());
            _S.Replace("$FolderMode$", FolderMode.ToString());
            _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Renders the delete confirmation carrying the encoded resource lists.
        /// </summary>
        public static void ResourceDelete(string ResourcesId, string ResourcesType)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\ResourceDelete.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);

            _S.Replace("$Local$", Current.Path);
            _S.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            _S.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            HttpContext.Current.Response.Write(_S.ToString());
        }

        /// <summary>
        /// Builds a complete XHTML page: the filled Meta template goes inside head and the filled
        /// Result template inside body.
        /// </summary>
        public static void DialogResult(string Id, string Result, string Message, string Script)
        {
            DbTicket _DbTicket = Process.User.GetTicket(false);

            string _TemplateFile = Current.PhysicalPath + "Template\\Dialog\\Meta.htm";
            string _Content = WebCache.GetTemplate(_TemplateFile, DateTime.Now.AddHours(1));

            string _TemplateFile2 = Current.PhysicalPath + "Template\\Dialog\\Result.htm";
            string _Content2 = WebCache.GetTemplate(_TemplateFile2, DateTime.Now.AddHours(1));

            StringBuilder _S = new StringBuilder(_Content);
            StringBuilder _S2 = new StringBuilder(_Content2);

            _S.Replace("$Title$", Setting.Name);
            _S.Replace("$Local$", Current.Path);

            _S2.Replace("$Local$", Current.Path);
            // Id, Result, Message and Script are inserted exactly as passed, with no HTML
            // encoding.
            _S2.Replace("$DialogId$", Id);
            _S2.Replace("$Result$", Result);
            _S2.Replace("$Message$", Message);
            _S2.Replace("$Script$", Script);

            // The doctype, html, head and body tags are written here in a fixed order, and each
            // filled template is placed between them, so the order of these writes sets the page
            // structure.
            HttpContext.Current.Response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
            HttpContext.Current.Response.Write("<html xmlns=\"http://www.w3.org/1999/xhtml\" >");
            HttpContext.Current.Response.Write("<head>");

            HttpContext.Current.Response.Write(_S.ToString());

            HttpContext.Current.Response.Write("</head>");
            HttpContext.Current.Response.Write("<body>");

            HttpContext.Current.Response.Write(_S2.ToString());

            HttpContext.Current.Response.Write("</body>");
            HttpContext.Current.Response.Write("</html>");
        }
    }
}
