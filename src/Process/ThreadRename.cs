/*
 * Renames file resources on a background thread, under the Windows identity of the thread that
 * built the object, while a caller polls State and Logs from outside. The constructor captures the
 * owner, client address, physical path and identity, then starts the worker thread at once.
 * ThreadStart walks the resource table: it renames each file entry as Name(n), and in folder mode
 * it hands each folder entry to ThreadRenameFolder. ThreadRenameFolder recurses through the
 * subfolders first and then renames that folder's own files. Every step appends timestamped lines
 * to a synchronized log, and each item is skipped once _State leaves 0.
 */
using System;
using System.Threading;
using System.Collections;
using System.Security.Principal;

using Belsalia;
using Belsalia.IO;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Component;

namespace Process
{
    /// <summary>
    /// 重命名线程过程
    /// </summary>
    public class ThreadRename
    {
        /// <summary>
        /// Shared stop flag read by both worker loops before each item: 0 lets work continue, any
        /// other value skips the remaining items, and ThreadStart writes 2 when the walk ends.
        /// </summary>
        public int _State;
        /// <summary>
        /// Captured at construction and passed to the folder queries, so the subfolder and file
        /// lists and their CanEdit flags are worked out for this user rather than for the worker
        /// thread.
        /// </summary>
        public int _OwnerId;
        public int _Numeric;
        public bool _Mode;
        public string _Name;
        public string _OwnerIP;
        public string _PhysicalPath;
        /// <summary>
        /// Keys are resource ids as strings and values are resource types; ThreadStart converts
        /// both with Base.ToInt and treats type 3 as a file.
        /// </summary>
        public Hashtable _Resources;
        public ArrayList _Logs;

        public Thread _Main;
        /// <summary>
        /// Identity of the constructing thread, kept so the worker thread can impersonate it while
        /// it touches resources.
        /// </summary>
        public WindowsIdentity _UserTicket;

        /// <summary>
        /// 重命名状态（0初始化，1正在重命名，2重命名完成）
        /// </summary>
        public int State
        {
            get { return _State; }
            set { _State = value; }
        }
        /// <summary>
        /// 过程日志
        /// </summary>
        public string Logs
        {
            // A draining read: it joins every pending entry with CRLF and clears the list under
            // its SyncRoot lock, so each entry is returned once and two polls never see the same
            // line.
            get { 
                lock (_Logs.SyncRoot) {
                    string oString=string.Empty;
                    foreach (object oEntry in _Logs) {
                        oString+=oEntry.ToString()+"\r\n";
                    }
                    _Logs.Clear();
                    return oString; 
                }
            }
        }

        /// <summary>
        /// 初始化批量重命名线程
        /// </summary>
        /// <param name="Name">名称</param>
        /// <param name="Numeric">序号</param>
        /// <param name="FolderMode">当前是否为文件夹资源</param>
        /// <param name="Resources">重命名的资源集合（资源ID、资源类型）</param>
        public ThreadRename(string Name,int Numeric,bool FolderMode,Hashtable Resources)
        {
            // Every field is assigned before _Main.Start() at the end, because the worker starts
            // reading _Resources, _Name, _UserTicket and the other fields as soon as it runs.
            _State = 0;
            _Resources = Resources;
            _Mode = FolderMode;
            _Name = Name;
            _Numeric = Numeric;
            _OwnerId = User.GetTicket(false).UserId;
            _OwnerIP = Current.UserAddress;
            _Logs = ArrayList.Synchronized(new ArrayList());
            _PhysicalPath=Current.PhysicalPath;
            _UserTicket = WindowsIdentity.GetCurrent();
            _Main = new Thread(ThreadStart);
            _Main.Start();
        }

        /// <summary>
        /// 开始重命名线程
        /// </summary>
        public void ThreadStart()
        {
            // The worker thread wraps the saved token in a new WindowsIdentity and impersonates
            // it; the context is undone and the identity disposed after the loop, on the normal
            // path.
            WindowsIdentity oTicket = new WindowsIdentity(_UserTicket.Token);
            WindowsImpersonationContext oContext = oTicket.Impersonate();
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]开始重命名文件资源");
            // A Hashtable enumerates keys in no guaranteed order, so the numbers given to files do
            // not follow the order in which the caller added them.
            foreach (string oEntry in _Resources.Keys)
            {
                if (_State == 0)
                {
                    int oResourceId = Base.ToInt(oEntry);
                    int oType = Base.ToInt(_Resources[oEntry]);
                    if (oType == 3)
                    {
                        ThreadRenameFile(_Name, _Numeric, oResourceId);
                    }
                    else
                    {
                        // When not in folder mode, a non-file entry is ignored, but it still takes
                        // up a number.
                        if (_Mode)  //如果为文件夹模式则进行递归
                        {
                            ThreadRenameFolder(oResourceId);
                        }
                    }
                    // The counter rises once for every key handled while State is 0, whatever its
                    // type; with Numeric 1 and keys file, folder, file in non-folder mode, the
                    // files get Name(1) and Name(3).
                    _Numeric++;
                }
            }
            // Set whether the loop ran to the end or was stopped early, so 2 only means the worker
            // has finished.
            _State=2;
            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]文件资源重命名完毕");
            oContext.Undo();
            oTicket.Dispose();
        }

        /// <summary>
        /// 重命名文件夹资源
        /// </summary>
        /// <param name="FolderId">文件夹ID</param>
        public void ThreadRenameFolder(int FolderId)
        {
            // A folder id with no record is skipped silently, with no log line and no recursion.
            DbFolder curDbFolder=SqlDbFolder.Detail(FolderId);

            if (curDbFolder!=null)
            {
                SDataSet osData = SqlDbFolder.GetFolders(FolderId, _OwnerId);
                // Subfolders are handled depth-first before this folder's files, so the deepest
                // folders are renamed first.
                for (int i = 0; i < osData.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        if (osData.GetInt(i, "CanEdit") > 0)
                        {
                            ThreadRenameFolder(osData.GetInt(i, "FolderId"));
                        }
                        else
                        {
                            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件夹（" + osData.GetString(i, "DisplayPath") + osData.GetString(i, "Name") + "）重命名权限");
                        }
                    }
                }

                // Files here ignore the caller's Name and Numeric: each one is named after its
                // containing folder.
                SDataSet ofData = SqlDbFolder.GetFiles(FolderId, _OwnerId);
                for (int i = 0; i < ofData.RowCount; i++)
                {
                    if (_State == 0)
                    {
                        if (ofData.GetInt(i, "CanEdit") > 0)
                        {
                            // The number is the row index plus one, so rows without edit rights
                            // leave gaps: in folder Photos with three files where the second is
                            // not editable, the results are Photos(1) and Photos(3).
                            ThreadRenameFile(curDbFolder.Name, i + 1, ofData.GetInt(i, "FileId"));
                        }
                        else
                        {
                            _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]无文件（" + ofData.GetString(i, "DisplayPath") + ofData.GetString(i, "Name") + "）重命名权限");
                        }
                    }
                }
                _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") +"]文件夹（"+curDbFolder.Name+"）重命名成功");
            }
        }

        /// <summary>
        /// 重命名文件资源
        /// </summary>
        /// <param name="Name">名称</param>
        /// <param name="Numeric">序号</param>
        /// <param name="FileId">文件ID</param>
        public void ThreadRenameFile(string Name, int Numeric, int FileId)
        {
            DbFile curDbFile = SqlDbFile.Detail(FileId);
            // A missing file record is skipped with no log entry.
            if (curDbFile != null)
            {
                // For Name "Report" and Numeric 4 the new name is "Report(4)".
                curDbFile.Name = Name + "(" + Numeric.ToString() + ")";
                ResultData rd = SqlDbFile.Edit(curDbFile);
                // A Result of 0 from the edit means success; any other result logs the message
                // returned by the data layer.
                if (rd.Result==0)
                {
                    _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]文件（" + curDbFile.Name + "）重命名成功");
                }
                else
                {
                    _Logs.Add("[" + DateTime.Now.ToString("HH-mm-ss") + "]" + rd.Message);
                }
            }
        }
    }
}
