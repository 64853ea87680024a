/*
 * Serves storage devices to the browser pages and manages them. Two renderers turn the current
 * user's storage rows from SqlDbStorage.List into HTML from cached templates, and the Do methods
 * add, edit and delete devices and their permission entries. Every Do method checks VerityId
 * first; most then read the target row before calling SqlDbStorage or SqlDbPopem. On a zero Result
 * each sets a message and logs through Log.Append with relation type 7. Adding and editing devices
 * also run limit checks when Security.SerialValidate returns a positive value, and they need
 * TheStorage.PathPopem to report Result 0 before saving.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Handler;
using Extand = Belsalia.Extand;

namespace Process
{
    public class Storage
    {
        #region 获取存储设备树 HTML

        /// <summary>
        /// Builds the storage level of a tree. The node whose StorageId matches and is readable is
        /// rendered open with ChildHTML inside it; every other node is closed, with an empty child
        /// area and R[Loaded] set to false.
        /// </summary>
        public static string GetStorageTree(DbTicket TheTicket, int StorageId, string ChildHTML)
        {
            SDataSet TheData = SqlDbStorage.List(TheTicket.UserId);

            StringBuilder h = new StringBuilder();

            TemplateRepeater TheList = WebCache.GetTemplateRepeater(Current.PhysicalPath + "Template\\Broswer\\StorageTree.htm", DateTime.Now.AddHours(1));
            TheList.Header.Replace("$Name$", Belsalia.Component.Setting.Name);
            TheList.Header.Replace("$Local$", Current.Path);

            h.Append(TheList.Header.ToString());
            for (int j = 0; j < TheData.RowCount; j++)
            {
                int CanRead = TheData.GetInt(j, "CanRead");
                // The last row gets the suffix -z on its step and dot classes; with three rows,
                // only the third gets step-z.
                string Step = j == (TheData.RowCount - 1) ? "-z" : "";

                StringBuilder w = new StringBuilder(TheList.Item.ToString());
                w.Replace("$Local$", Current.Path);
                w.Replace("R[StepCss]", "step" + Step);
                // Rows with CanRead zero or less get the disabled class instead of item.
                w.Replace("R[Css]", TheData.GetInt(j, "CanRead") > 0 ? "item" : "disabled");
                if (TheData.GetInt(j, "StorageId") == StorageId && CanRead > 0)
                {
                    // In this branch CanRead is positive, so a node with children shows minus and
                    // one without shows join, each followed by Step.
                    string Dot = CanRead > 0 ? "minus" : "join";
                    w.Replace("R[DotCss]", (TheData.GetInt(j, "HasChild") > 0 ? Dot : "join") + Step);
                    w.Replace("R[Childs]", ChildHTML);
                    w.Replace("R[Loaded]", "true");
                    w.Replace("R[Display]", " style=\"display:;\"");
                }
                else
                {
                    // A readable node with children shows plus; an unreadable one, or one without
                    // children, shows join.
                    string Dot = CanRead > 0 ? "plus" : "join";
                    w.Replace("R[DotCss]", (TheData.GetInt(j, "HasChild") > 0 ? Dot : "join") + Step);
                    w.Replace("R[Childs]", "");
                    w.Replace("R[Loaded]", "false");
                    w.Replace("R[Display]", " style=\"display:none;\"");
                }

                // Column tokens are filled after the fixed ones above, and values go in as
                // GetString returns them, without HTML encoding.
                for (int i = 0; i < TheData.Tables[0].Columns.Count; i++)
                {
                    w.Replace("R[" + TheData.Tables[0].Columns[i].ColumnName + "]", TheData.GetString(j, TheData.Tables[0].Columns[i].ColumnName));
                }

                h.Append(w.ToString());
            }

            TheList.Footer.Replace("$Local$", Current.Path);
            h.Append(TheList.Footer.ToString());

            return h.ToString();
        }

        #endregion

        #region 获取存储设备 List

        /// <summary>
        /// Renders every storage row as the root of the file browser. IsList picks StorageList.htm
        /// or StorageThumb.htm, and the header gets storage and folder id 0 with create and upload
        /// switched off.
        /// </summary>
        public static string GetStorageList(DbTicket TheTicket, bool IsList)
        {
            SDataSet TheData = SqlDbStorage.List(TheTicket.UserId);

            StringBuilder h = new StringBuilder();

            TemplateRepeater TheList = WebCache.GetTemplateRepeater(Current.PhysicalPath + "Template\\Broswer\\Storage" + (IsList ? "List" : "Thumb") + ".htm", DateTime.Now.AddHours(1));
            TheList.Header.Replace("$Local$", Current.Path);
            TheList.Header.Replace("$Title$", Belsalia.Component.Setting.Name);
            TheList.Header.Replace("$StorageId$", "0");
            TheList.Header.Replace("$FolderId$", "0");
            TheList.Header.Replace("$CanCreate$", "false");
            TheList.Header.Replace("$CanUpload$", "false");
            h.Append(TheList.Header.ToString());

            for (int j = 0; j < TheData.RowCount; j++)
            {
                int CanRead = TheData.GetInt(j, "CanRead");

                StringBuilder w = new StringBuilder(TheList.Item.ToString());
                w.Replace("$Local$", Current.Path);
                w.Replace("R[Css]", CanRead > 0 ? "item" : "disabled");
                // The edit and download tokens are emptied for devices, and CapacityName shows the
                // Capacity column through Base.ToSize.
                w.Replace("R[DoEdit]", "");
                w.Replace("R[DoDownload]", "");
                w.Replace("R[CapacityName]", Base.ToSize(TheData.GetLong(j, "Capacity")));

                for (int i = 0; i < TheData.Tables[0].Columns.Count; i++)
                {
                    w.Replace("R[" + TheData.Tables[0].Columns[i].ColumnName + "]", TheData.GetString(j, TheData.Tables[0].Columns[i].ColumnName));
                }

                h.Append(w.ToString());
            }

            TheList.Footer.Replace("$Local$", Current.Path);
            h.Append(TheList.Footer.ToString());

            return h.ToString();
        }

        #endregion

        #region 添加存储设备

        public static Belsalia.Extand.ResultData DoAdd(string Name, string Remark, string Path, long Capacity, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 3;
                h.Message = "非正常意外操作";
                return h;
            }

            // GB holds 1073741824; because it is long, the threshold GB * 1024 * 5 below is
            // computed in long arithmetic.
            long GB = 1024 * 1024 * 1024;

            int ValidateResult = Security.SerialValidate(Belsalia.Component.Setting.SerialId);

            // Both limits below apply only when SerialValidate returns a positive value. In that
            // case a new device is refused whenever any device already exists, and the summed
            // capacity plus the new one must not pass the threshold.
            if (SqlDbStorage.GetCount() > 0 && ValidateResult > 0)
            {
                h.Result = 3;
                h.Message = "非商业版授权系统只能有一个存储设备";
                return h;
            }

            if (SqlDbStorage.GetCapacity() + Capacity > GB * 1024 * 5 && ValidateResult > 0)
            {
                h.Result = 3;
                h.Message = "非商业版授权系统最大空间不能超过 5 GB";
                return h;
            }

            // The ticket's user id is read once and used both as the device owner and as the log's
            // user.
            int OwnerId = User.GetTicket(true).UserId;

            DbStorage TheStorage = new DbStorage();
            TheStorage.Name = Name;
            TheStorage.Remark = Remark;
            TheStorage.Path = Path;
            TheStorage.Capacity = Capacity;
            TheStorage.OwnerId = OwnerId;

            // PathPopem supplies a ResultData for the configured path. Only Result 0 lets the row
            // be saved; otherwise its message is kept after a failure prefix.
            h = TheStorage.PathPopem;
            if (h.Result == 0)
            {
                h = SqlDbStorage.Add(TheStorage);
                if (h.Result == 0)
                {
                    h.Message = "新增存储设备（" + TheStorage.Name + "）成功";
                    // The new id is looked up by Name for the log; operate type 1 matches
                    // Log.ActionTypes.Create.
                    Log.Append(TheStorage.Name, "新增存储设备（" + TheStorage.Name + "）", OwnerId, Current.UserAddress, SqlDbStorage.GetId(Name), 7, 1, 0);
                }
            }
            else
            {
                h.Message = "新增存储设备失败，" + h.Message;
            }



            return h;
        }

        #endregion

        #region 修改存储设备

        public static Belsalia.Extand.ResultData DoEdit(int StorageId, string Name, string Remark, string Path, long Capacity, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 4;
                h.Message = "非正常意外操作";
                return h;
            }

            DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
            if (TheStorage == null)
            {
                h.Result = 3;
                h.Message = "您要修改的存储设备不存在或已删除";
                return h;
            }

            long GB = 1024 * 1024 * 1024;

            int ValidateResult = Security.SerialValidate(Belsalia.Component.Setting.SerialId);

            // The device's current capacity is taken out of the total before the new value is
            // added, so it is not counted twice. With a total of 10, this device at 4 and a new
            // value of 6, the sum checked is 12. This must run before Capacity is overwritten
            // below.
            if (SqlDbStorage.GetCapacity() - TheStorage.Capacity + Capacity > GB * 1024 * 5 && ValidateResult > 0)
            {
                h.Result = 3;
                h.Message = "非商业版授权系统最大空间不能超过 5 GB";
                return h;
            }

            TheStorage.Name = Name;
            TheStorage.Remark = Remark;
            TheStorage.Path = Path;
            TheStorage.Capacity = Capacity;

            // The path check runs on the edited values, so a new Path is checked before Edit saves
            // it.
            h = TheStorage.PathPopem;
            if (h.Result == 0)
            {
                h = SqlDbStorage.Edit(TheStorage);
                if (h.Result == 0)
                {
                    h.Message = "修改存储设备信息（" + Name + "）成功";
                    Log.Append(Name, "修改存储设备（" + Name + "）信息", User.GetTicket(true).UserId, Current.UserAddress, StorageId, 7, 4, 0);
                }
            }
            else
            {
                h.Message = "修改存储设备信息失败，" + h.Message;
            }

            return h;
        }

        #endregion

        #region 删除存储设备

        public static Belsalia.Extand.ResultData DoDelete(int StorageId, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 4;
                h.Message = "非正常意外操作";
                return h;
            }

            DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
            if (TheStorage == null)
            {
                h.Result = 3;
                h.Message = "您要删除的存储设备不存在或已删除";
                return h;
            }

            // The name used in the message and log comes from the row read before deletion.
            h = SqlDbStorage.Delete(StorageId);
            if (h.Result == 0)
            {
                h.Message = "删除存储设备（" + TheStorage.Name + "）成功";
                Log.Append(TheStorage.Name, "删除存储设备（" + TheStorage.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, StorageId, 7, 2, 0);
            }

            return h;
        }

        #endregion

        #region 添加权限

        /// <summary>
        /// Adds one permission entry for an owner on a storage device, with resource type 1. When
        /// Mode is true the entry is also passed to SqlDbPopem.AppendSub, whose result is not
        /// checked.
        /// </summary>
        public static Belsalia.Extand.ResultData DoAddPopem(int StorageId, int OwnerId, int OwnerType, bool PopemCreate, bool PopemWrite, bool PopemEdit, bool PopemRead, bool PopemDownload, bool Mode, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 3;
                h.Message = "非正常意外操作";
                return h;
            }

            // A missing storage and a failed VerityId check both return Result 3 here.
            DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
            if (TheStorage == null)
            {
                h.Result = 3;
                h.Message = "您要添加权限的存储设备不存在或已删除";
                return h;
            }

            // An existing entry for the same owner, owner type, storage and resource type 1 stops
            // the add with Result 2.
            DbPopem ThePopem = SqlDbPopem.Detail(OwnerId, OwnerType, StorageId, 1);
            if (ThePopem != null)
            {
                h.Result = 2;
                h.Message = "您要添加的权限对象已经存在";
                return h;
            }

            int LogUserId = User.GetTicket(true).UserId;

            ThePopem = new DbPopem();
            ThePopem.OwnerId = OwnerId;
            ThePopem.OwnerType = OwnerType;
            ThePopem.ResourceId = StorageId;
            ThePopem.ResourceType = 1;
            ThePopem.PopemCreate = PopemCreate;
            ThePopem.PopemWrite = PopemWrite;
            ThePopem.PopemEdit = PopemEdit;
            ThePopem.PopemRead = PopemRead;
            ThePopem.PopemDownload = PopemDownload;

            h = SqlDbPopem.Append(ThePopem);
            if (h.Result == 0)
            {
                if (Mode)
                {
                    SqlDbPopem.AppendSub(ThePopem);
                }
                h.Message = "为存储设备（" + TheStorage.Name + "）添加权限成功";
                Log.Append(TheStorage.Name, "为存储设备（" + TheStorage.Name + "）添加权限", LogUserId, Current.UserAddress, TheStorage.StorageId, 7, 4, 0);
            }

            return h;
        }

        #endregion

        #region 编辑权限

        /// <summary>
        /// Updates an existing entry with the same SqlDbPopem.Append call used for adding. Unlike
        /// DoAddPopem, it refuses a missing entry with Result 2 before writing.
        /// </summary>
        public static Belsalia.Extand.ResultData DoEditPopem(int StorageId, int OwnerId, int OwnerType, bool PopemCreate, bool PopemWrite, bool PopemEdit, bool PopemRead, bool PopemDownload, bool Mode, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 3;
                h.Message = "非正常意外操作";
                return h;
            }

            DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
            if (TheStorage == null)
            {
                h.Result = 3;
                h.Message = "您要修改权限的存储设备不存在或已删除";
                return h;
            }

            DbPopem ThePopem = SqlDbPopem.Detail(OwnerId, OwnerType, StorageId, 1);
            if (ThePopem == null)
            {
                h.Result = 2;
                h.Message = "您要修改的权限对象不存在或已删除";
                return h;
            }

            int LogUserId = User.GetTicket(true).UserId;

            // The key fields are set to the values used in the lookup above, so only the five
            // permission flags change.
            ThePopem.OwnerId = OwnerId;
            ThePopem.OwnerType = OwnerType;
            ThePopem.ResourceId = StorageId;
            ThePopem.ResourceType = 1;
            ThePopem.PopemCreate = PopemCreate;
            ThePopem.PopemWrite = PopemWrite;
            ThePopem.PopemEdit = PopemEdit;
            ThePopem.PopemRead = PopemRead;
            ThePopem.PopemDownload = PopemDownload;

            h = SqlDbPopem.Append(ThePopem);
            if (h.Result == 0)
            {
                if (Mode)
                {
                    SqlDbPopem.AppendSub(ThePopem);
                }
                h.Message = "修改存储设备（" + TheStorage.Name + "）权限设置成功";
                Log.Append(TheStorage.Name, "修改存储设备（" + TheStorage.Name + "）权限设置", LogUserId, Current.UserAddress, TheStorage.StorageId, 7, 4, 0);
            }

            return h;
        }

        #endregion

        #region 删除权限

        public static Belsalia.Extand.ResultData DoDeletePopem(int StorageId, int OwnerId, int OwnerType, bool Mode, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 4;
                h.Message = "非正常意外操作";
                return h;
            }

            DbStorage TheStorage = SqlDbStorage.Detail(StorageId);
            if (TheStorage == null)
            {
                h.Result = 3;
                h.Message = "您要删除权限的存储设备不存在或已删除";
                return h;
            }

            int LogUserId = User.GetTicket(true).UserId;

            // No lookup of the permission entry is made first, so the outcome of Remove decides
            // success. With Mode true, RemoveSub follows with its result unchecked.
            h = SqlDbPopem.Remove(OwnerId, OwnerType, StorageId,1);
            if (h.Result == 0)
            {
                if (Mode)
                {
                    SqlDbPopem.RemoveSub(OwnerId, OwnerType, StorageId, 1);
                }

                h.Message = "删除存储设备（" + TheStorage.Name + "）权限设置成功";
                // Permission changes of every kind log operate type 4, the Update value.
                Log.Append(TheStorage.Name, "删除存储设备（" + TheStorage.Name + "）权限设置", LogUserId, Current.UserAddress, TheStorage.StorageId, 7, 4, 0);
            }

            return h;
        }

        #endregion
    }
}
