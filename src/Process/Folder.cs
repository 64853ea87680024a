/*
 * Builds HTML folder trees from templates and carries out folder create, edit, move, copy and
 * delete, each write returning a ResultData with a numeric Result and a Message. GetParentTree
 * rebuilds the path to a chosen folder from the bottom up. It calls GetFolderTree once per level
 * so that each level's listing wraps the one below, then hands the result to
 * Storage.GetStorageTree. GetFolderTree lists one parent's folders for the ticket's user and fills
 * a cached repeater template for each row. The write methods load records through SqlDbFolder and
 * check that they exist, with move and copy also checking create permission and name clashes;
 * create, edit and delete log on Result 0.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Handler;
using Belsalia.Extand;

namespace Process {
    /// <summary>
    /// 文件夹相关操作方法
    /// </summary>
    public class Folder {
        #region 获取文件夹树
        /// <summary>
        /// 获取文件夹树HTML
        /// </summary>
        /// <param name="TheTicket">登录票据对象</param>
        /// <param name="StorageId">储存设备ID</param>
        /// <param name="FolderId">文件夹ID</param>
        /// <returns>文件夹树HTML</returns>
        public static string GetParentTree(DbTicket TheTicket, int StorageId, int FolderId) {
            // A storage ID of zero or less skips all folder lookups and renders only the
            // storage-level tree with nothing expanded.
            if (StorageId > 0) {
                int nFolderId = FolderId;
                int nStorageId = StorageId;
                // Starts at the deepest level: the children of FolderId, none of them expanded,
                // become the first inner HTML.
                string sChildHTML = GetFolderTree(TheTicket, nStorageId, nFolderId, 0, string.Empty);
                DbFolder oFolderDetail = SqlDbFolder.Detail(nFolderId);
                // Walks up one ancestor per pass, listing the folders at the parent level with the
                // previous folder expanded around the HTML built so far, until Detail returns
                // null. Example: folder 7 under folder 3 under the top level gives the children of
                // 7, then the children of 3 with 7 open, then the top-level folders with 3 open.
                while (oFolderDetail != null) {
                    // The listing here uses the StorageId argument, while nStorageId is taken from
                    // each visited folder and is what the final storage tree receives.
                    sChildHTML = GetFolderTree(TheTicket, StorageId, oFolderDetail.ParentId, nFolderId, sChildHTML);
                    nFolderId = oFolderDetail.ParentId;
                    nStorageId = oFolderDetail.StorageId;
                    oFolderDetail = SqlDbFolder.Detail(nFolderId);
                }
                // If FolderId had no record, nStorageId is still the argument and sChildHTML holds
                // only the first level.
                return Storage.GetStorageTree(TheTicket, nStorageId, sChildHTML);
            } else {
                return Storage.GetStorageTree(TheTicket, 0, string.Empty);
            }
        }
        /// <summary>
        /// 获取文件夹树HTML
        /// </summary>
        /// <param name="TheTicket">登录票据对象</param>
        /// <param name="StorageId">储存设备ID</param>
        /// <param name="ParentId">父级文件夹ID</param>
        /// <param name="FolderId">展开的子文件夹ID</param>
        /// <param name="ChildHTML">展开的子层级HTML代码</param>
        /// <returns>文件夹树HTML</returns>
        public static string GetFolderTree(DbTicket TheTicket, int StorageId, int ParentId, int FolderId, string ChildHTML) {
            //获取文件夹列表
            SDataSet oFolderList = SqlDbFolder.List(TheTicket.UserId, 0, null, StorageId, ParentId, 1, "Name Asc");
            //引用字符串
            StringBuilder sbHTML = new StringBuilder();
            //引用模板
            TemplateRepeater oTreeRepeater = WebCache.GetTemplateRepeater(Current.PhysicalPath + "Template\\Broswer\\FolderTree.htm", DateTime.Now.AddHours(1));
            //模板替换
            oTreeRepeater.Header.Replace("$Name$", Setting.Name);
            oTreeRepeater.Header.Replace("$Local$", Current.Path);
            sbHTML.Append(oTreeRepeater.Header.ToString());
            //循环文件夹列表
            for (int i = 0; i < oFolderList.RowCount; i++) {
                //判断文件夹操作权限
                int nCanRead = oFolderList.GetInt(i, "CanRead");
                // Only the last row gets the "-z" suffix, which is appended to both its step class
                // and its dot class.
                string sClass = i == oFolderList.RowCount - 1 ? "-z" : "";
                //引用(复制)子模板
                StringBuilder sbStep = new StringBuilder(oTreeRepeater.Item.ToString());
                //模板替换
                sbStep.Replace("$Local$", Current.Path);
                sbStep.Replace("R[StepCss]", "step" + sClass);
                // Rows the user cannot read get the "disabled" class, and in the steps below they
                // can never be expanded or show a plus sign.
                sbStep.Replace("R[Css]", nCanRead > 0 ? "item" : "disabled");
                //判断文件夹是否要打开
                if (oFolderList.GetInt(i, "FolderId") == FolderId && nCanRead > 0) {
                    // Reached only for the row whose FolderId matches and is readable, so the dot
                    // here is "minus" when the row has children and "join" otherwise. The row
                    // embeds ChildHTML, is marked loaded and is shown.
                    string sDotCss = nCanRead > 0 ? "minus" : "join";
                    sbStep.Replace("R[DotCss]", (oFolderList.GetInt(i, "HasChild") > 0 ? sDotCss : "join") + sClass);
                    sbStep.Replace("R[Childs]", ChildHTML);
                    sbStep.Replace("R[Loaded]", "true");
                    sbStep.Replace("R[Display]", " style=\"display:;\"");
                } else {
                    // Every other row starts collapsed and unloaded with no child markup, and its
                    // dot is "plus" only when it is readable and has children. Example: a readable
                    // last row with HasChild 1 gets "plus-z", while an unreadable one gets
                    // "join-z".
                    string sDotCss = nCanRead > 0 ? "plus" : "join";
                    sbStep.Replace("R[DotCss]", (oFolderList.GetInt(i, "HasChild") > 0 ? sDotCss : "join") + sClass);
                    sbStep.Replace("R[Childs]", string.Empty);
                    sbStep.Replace("R[Loaded]", "false");
                    sbStep.Replace("R[Display]", " style=\"display:none;\"");
                }
                //自动循环列
                for (int j = 0; j < oFolderList.Tables[0].Columns.Count; j++) {
                    // Every result column fills its R[ColumnName] marker with the HTML-encoded
                    // value. This runs after the fixed markers above, so those are already filled
                    // when column names are matched.
                    sbStep.Replace("R[" + oFolderList.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(oFolderList.GetString(i, oFolderList.Tables[0].Columns[j].ColumnName)));
                }
                //把生成的行添加到列表中
                sbHTML.Append(sbStep.ToString());
            }
            //模板替换
            oTreeRepeater.Footer.Replace("$Local$", Current.Path);
            sbHTML.Append(oTreeRepeater.Footer.ToString());
            // With an empty folder list the result is just the header followed by the footer.
            return sbHTML.ToString();
        }
        #endregion
        #region 创建文件夹
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="StorageId">储存设备</param>
        /// <param name="FolderId">父级文件夹</param>
        /// <param name="Name">文件夹名</param>
        /// <param name="Remark">备注信息</param>
        /// <param name="VerityId">验证令牌</param>
        public static ResultData DoCreate(int StorageId, int FolderId, string Name, string Remark, string VerityId) {
            ResultData rd = new ResultData();
            // Nothing is written unless the token in VerityId passes Common.GetVerityId; otherwise
            // Result 3 is returned.
            if (Common.GetVerityId(VerityId)) {
                // The owner comes from the current login ticket rather than from a parameter,
                // unlike the edit, move, copy and delete methods.
                int nUserId = User.GetTicket(false).UserId;
                DbFolder oFolderDetail = new DbFolder();
                oFolderDetail.Name = Name;
                oFolderDetail.Remark = Remark;
                oFolderDetail.OwnerId = nUserId;
                oFolderDetail.OwnerIP = Current.UserAddress;
                oFolderDetail.StorageId = StorageId;
                oFolderDetail.ParentId = FolderId;
                oFolderDetail.State = 1;
                // The ResultData from Add is returned as is, so its Result and Message reach the
                // caller.
                rd = SqlDbFolder.Add(oFolderDetail);
                if (rd.Result == 0) {
                    // The log entry needs the new folder's ID, which is looked up afterwards by
                    // name, storage, parent and owner, since Add returns only a ResultData.
                    Log.Append(Name, "新建文件夹（" + Name + "）", nUserId, Current.UserAddress, SqlDbFolder.GetId(Name, StorageId, FolderId, nUserId), 8, 1, 0);
                }
            } else {
                rd.Result = 3;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }
        #endregion
        #region 编辑文件夹
        /// <summary>
        /// 编辑文件夹
        /// </summary>
        /// <param name="FolderId">文件夹ID</param>
        /// <param name="OwnerId">文件夹拥有者</param>
        /// <param name="OwnerIP">拥有者IP</param>
        /// <param name="Name">新名称</param>
        /// <param name="Remark">新备注</param>
        /// <returns>回馈结果集</returns>
        public static ResultData DoEdit(int FolderId, int OwnerId, string OwnerIP, string Name, string Remark) {
            ResultData rd = new ResultData();
            DbFolder oFolderDetail = SqlDbFolder.Detail(FolderId);
            if (oFolderDetail == null) {
                rd.Result = 3;
                rd.Message = "文件夹不存在或已删除";
            } else {
                // Only Name and Remark change; OwnerId and OwnerIP are used just for the log
                // entry.
                oFolderDetail.Name = Name;
                oFolderDetail.Remark = Remark;
                rd = SqlDbFolder.Edit(oFolderDetail);
                if (rd.Result == 0) {
                    // Messages put DisplayPath before the name to show the folder's full location.
                    rd.Message = "编辑文件夹（" + oFolderDetail.DisplayPath + oFolderDetail.Name + "）信息成功";
                    Log.Append(oFolderDetail.Name, "编辑文件夹（" + oFolderDetail.Name + "）信息", OwnerId, OwnerIP, FolderId, 8, 4, 0);
                } else {
                    rd.Message = "编辑文件夹（" + oFolderDetail.DisplayPath + oFolderDetail.Name + "）信息失败";
                }
            }
            return rd;
        }
        #endregion
        #region 移动文件夹
        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="FolderId">文件夹的ID</param>
        /// <param name="OwnerId">文件夹拥有者ID</param>
        /// <param name="OwnerIP">文件夹拥有者IP</param>
        /// <param name="StorageId">储存设备ID</param>
        /// <param name="ParentId">父级文件夹ID</param>
        /// <param name="Convert">是否替代同名文件夹</param>
        /// <param name="ReturnId">新文件夹ID</param>
        /// <returns>回馈结果集</returns>
        public static ResultData DoMove(int FolderId, int OwnerId, string OwnerIP, int StorageId, int ParentId, bool Convert, ref int ReturnId) {
            ResultData rd = new ResultData();
            // All three records are loaded before any check. ParentId 0 targets the storage root,
            // so a missing parent fails only when ParentId is above zero. The checks run in order,
            // with Result 6 for the source, 5 for the storage and 4 for the parent.
            DbFolder oFolderDetail = SqlDbFolder.Detail(FolderId);
            DbFolder oParentDetail = SqlDbFolder.Detail(ParentId);
            DbStorage oStorageDetail = SqlDbStorage.Detail(StorageId);
            if (oFolderDetail == null) {
                rd.Result = 6;
                rd.Message = "源文件夹不存在或已删除";
            } else if (oStorageDetail == null) {
                rd.Result = 5;
                rd.Message = "存储设备不存在或已删除";
            } else if (ParentId > 0 && oParentDetail == null) {
                rd.Result = 4;
                rd.Message = "目标文件夹不存在或已删除";
            } else {
                // Permission is the PopemCreate flag that SqlDbPopem.Exists returns for the owner
                // on the target parent; without it, Result is 1.
                DbPopem oParentPopemDetail = SqlDbPopem.Exists(OwnerId, ParentId, 2);
                if (oParentPopemDetail.PopemCreate) {
                    // A folder with the same name, storage, parent and owner decides the outcome
                    // before anything is written.
                    int nSameFolderId = SqlDbFolder.GetId(oFolderDetail.Name, StorageId, ParentId, OwnerId);
                    if (nSameFolderId > 0) {
                        // With Convert set, the existing folder is reused: its ID goes to ReturnId
                        // and success is reported without adding a record.
                        if (Convert) {
                            ReturnId = nSameFolderId;
                            rd.Result = 0;
                            rd.Message = "移动文件夹成功";
                        } else {
                            rd.Result = 3;
                            rd.Message = "此路径下已有（" + oFolderDetail.Name + "）的同名文件夹";
                        }
                    } else {
                        // The loaded source record is retargeted and added as a new row. The
                        // method itself deletes nothing, and nested folders and files are not
                        // touched here.
                        oFolderDetail.OwnerId = OwnerId;
                        oFolderDetail.OwnerIP = OwnerIP;
                        oFolderDetail.StorageId = StorageId;
                        oFolderDetail.ParentId = ParentId;
                        rd = SqlDbFolder.Add(oFolderDetail);
                        if (rd.Result == 0) {
                            // ReturnId is found by the same name lookup that was used for the
                            // duplicate check.
                            ReturnId = SqlDbFolder.GetId(oFolderDetail.Name, StorageId, ParentId, OwnerId);
                            rd.Result = 0;
                            rd.Message = "移动文件夹成功";
                        } else {
                            // Any failure from Add is reported as Result 3, and the Message from
                            // Add is replaced.
                            rd.Result = 3;
                            rd.Message = "移动文件夹失败";
                        }
                    }
                } else {
                    rd.Result = 1;
                    // When the target is the storage root, the path in the message is the storage
                    // name followed by ">"; otherwise it is the parent's display path and name
                    // followed by "/".
                    rd.Message = "目标路径（" + (oParentDetail == null ? oStorageDetail.Name + ">" : oParentDetail.DisplayPath + oParentDetail.Name + "/") + "）没有移动权限";
                }
            }
            return rd;
        }
        #endregion
        #region 复制文件夹
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="FolderId">文件夹的ID</param>
        /// <param name="OwnerId">文件夹拥有者ID</param>
        /// <param name="OwnerIP">文件夹拥有者IP</param>
        /// <param name="StorageId">储存设备ID</param>
        /// <param name="ParentId">父级文件夹ID</param>
        /// <param name="Convert">是否替代同名文件夹</param>
        /// <param name="ReturnId">新文件夹ID</param>
        /// <returns>回馈结果集</returns>
        public static ResultData DoCopy(int FolderId, int OwnerId, string OwnerIP, int StorageId, int ParentId, bool Convert, ref int ReturnId) {
            // Runs the same checks, result codes and steps as DoMove; only the messages differ.
            ResultData rd = new ResultData();
            DbFolder oFolderDetail = SqlDbFolder.Detail(FolderId);
            DbFolder oParentDetail = SqlDbFolder.Detail(ParentId);
            DbStorage oStorageDetail = SqlDbStorage.Detail(StorageId);
            if (oFolderDetail == null) {
                rd.Result = 6;
                rd.Message = "源文件夹不存在或已删除";
            } else if (oStorageDetail == null) {
                rd.Result = 5;
                rd.Message = "存储设备不存在或已删除";
            } else if (ParentId > 0 && oParentDetail == null) {
                rd.Result = 4;
                rd.Message = "目标文件夹不存在或已删除";
            } else {
                DbPopem oParentPopemDetail = SqlDbPopem.Exists(OwnerId, ParentId, 2);
                if (oParentPopemDetail.PopemCreate) {
                    int nSameFolderId = SqlDbFolder.GetId(oFolderDetail.Name, StorageId, ParentId, OwnerId);
                    if (nSameFolderId > 0) {
                        // With Convert set, the existing same-name folder stands in as the copy,
                        // and its ID is returned in ReturnId.
                        if (Convert) {
                            ReturnId = nSameFolderId;
                            rd.Result = 0;
                            rd.Message = "复制文件夹成功";
                        } else {
                            rd.Result = 3;
                            rd.Message = "此路径下已有（" + oFolderDetail.Name + "）的同名文件夹";
                        }
                    } else {
                        // Only this one folder record is added under the target; its subfolders
                        // and files are not copied here.
                        oFolderDetail.OwnerId = OwnerId;
                        oFolderDetail.OwnerIP = OwnerIP;
                        oFolderDetail.StorageId = StorageId;
                        oFolderDetail.ParentId = ParentId;
                        rd = SqlDbFolder.Add(oFolderDetail);
                        if (rd.Result == 0) {
                            ReturnId = SqlDbFolder.GetId(oFolderDetail.Name, StorageId, ParentId, OwnerId);
                            rd.Result = 0;
                            rd.Message = "复制文件夹成功";
                        } else {
                            rd.Result = 3;
                            rd.Message = "复制文件夹失败";
                        }
                    }
                } else {
                    rd.Result = 1;
                    rd.Message = "目标路径（" + (oParentDetail == null ? oStorageDetail.Name + ">" : oParentDetail.DisplayPath + oParentDetail.Name + "/") + "）没有复制权限";
                }
            }
            return rd;
        }
        #endregion
        #region 删除文件夹
        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="FolderId">文件夹ID</param>
        /// <param name="OwnerId">文件夹拥有者</param>
        /// <param name="OwnerIP">拥有者IP</param>
        /// <returns>回馈结果集</returns>
        public static ResultData DoDelete(int FolderId, int OwnerId, string OwnerIP) {
            ResultData rd = new ResultData();
            DbFolder oFolderDetail = SqlDbFolder.Detail(FolderId);
            if (oFolderDetail == null) {
                rd.Result = 3;
                rd.Message = "文件夹不存在或已删除";
            } else {
                // A folder holding any subfolder or file is refused. Only Message is set, so
                // Result keeps the value a new ResultData starts with.
                if (oFolderDetail.Folders > 0 || oFolderDetail.Files > 0) {
                    rd.Message = "文件夹（" + oFolderDetail.DisplayPath + oFolderDetail.Name + "）不为空，无法删除";
                } else {
                    // Delete removes just this record, which the check above has shown to be empty
                    // by its Folders and Files counts.
                    rd = SqlDbFolder.Delete(FolderId);
                    if (rd.Result == 0) {
                        rd.Message = "文件夹（" + oFolderDetail.DisplayPath + oFolderDetail.Name + "）删除成功";
                        Log.Append(oFolderDetail.Name, "删除文件夹（" + oFolderDetail.Name + "）", OwnerId, OwnerIP, FolderId, 8, 2, 0);
                    } else {
                        rd.Message = "文件夹（" + oFolderDetail.DisplayPath + oFolderDetail.Name + "）删除失败";
                    }
                }
            }
            return rd;
        }
        #endregion
    }
}
