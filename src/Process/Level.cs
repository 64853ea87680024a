/*
 * Renders the user-level drop-down and performs the admin operations that add, edit, move and
 * delete user levels through SqlDbLevel. Each Do method checks VerityId with Common.GetVerityId
 * before touching the database. It returns the ResultData from the SqlDbLevel call, and only on
 * Result 0 does it add a success message and a Log entry tagged with 5.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text;
using Belsalia;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Component;

namespace Process
{
    public class Level
    {
        /// <summary>
        /// Builds the select markup by hand: Name serves as both id and name, and the optional
        /// onchange and validate attributes are added only when non-empty. The first option has an
        /// empty value and shows the Title. Rows whose Type is 1 are always left out. When NoSuper
        /// is true, rows whose Type equals DbOwner.Manager are left out too.
        /// </summary>
        public static string GetSelect(string Name, string Title, string Value, string OnChange, string Validate, bool NoSuper)
        {  
            StringBuilder sb = new StringBuilder();
            sb.Append("<select id=\"" + Name + "\" name=\"" + Name + "\" title=\"" + Title + "\" ");
            if (!Belsalia.Base.IsNull(OnChange))
            {
                sb.Append(" onchange=\"" + OnChange + "\" ");
            }
            if (!Belsalia.Base.IsNull(Validate))
            {
                sb.Append(" validate=\"" + Validate + "\" ");
            }
            sb.Append(">");
            sb.Append("<option value=\"\">- " + Title + " -</option>");
            SDataSet dt = SqlDbLevel.List();           
            for (int i = 0; i < dt.RowCount; i++)
            {
                if (dt.GetInt(i, "Type") != 1 && !(dt.GetInt(i, "Type") == (int)DbOwner.Manager && NoSuper))
                {
                    // A row is selected when its LevelId text equals Value, or when Value is empty
                    // and the row has IsDefault 1. Example: Value "5" selects LevelId 5; with
                    // Value empty, every row marked as default gets the selected attribute.
                    if (dt.GetInt(i, "LevelId").ToString() == Value || (dt.GetInt(i, "IsDefault") == 1 && Belsalia.Base.IsNull(Value)))
                    {
                        sb.Append("<option value=\"" + dt.GetInt(i, "LevelId") + "\" selected>" + dt.GetString(i, "Name") + "</option>");
                    }
                    else
                    {
                        sb.Append("<option value=\"" + dt.GetInt(i, "LevelId") + "\">" + dt.GetString(i, "Name") + "</option>");
                    }
                }                
            }
            sb.Append("</select>");
            return sb.ToString();
        }
        /// <summary>
        /// Creates a level from the arguments; a failed VerityId check returns Result 3, otherwise
        /// the result of SqlDbLevel.Add is returned with a message and log only on 0.
        /// </summary>
        public static Belsalia.Extand.ResultData DoAdd(string Name, string Remark, bool Lock, bool SetConfig, bool SetUser, bool SetRegister, bool SetFile, long Capacity, bool IsDefault, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                DbLevel Config = new DbLevel();
                Config.Name = Name;
                Config.Remark = Remark;
                // New levels are always stored with Type 0, so this path never creates a
                // Manager-type or Type 1 level.
                Config.Type = 0;
                Config.Lock = Lock;
                Config.SetConfig = SetConfig;
                Config.SetUser = SetUser;
                Config.SetRegister = SetRegister;
                Config.SetFile = SetFile;
                Config.Capacity = Capacity;
                Config.IsDefault = IsDefault;
                Result = SqlDbLevel.Add(Config);
                if (Result.Result == 0)
                {
                    Result.Message = "新增用户分级（" + Config.Name + "）成功";
                    // The logged id comes from looking the new level up by Name after the insert.
                    Log.Append(Config.Name, "新增用户分级（" + Config.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, SqlDbLevel.GetId(Name), 5, 1, 0);
                }
            }
            else
            {
                Result.Result = 3;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        /// <summary>
        /// A failed check returns 4 here and a missing level returns 3; the stored record is loaded
        /// first, so its Type is kept, because Type is never reassigned below.
        /// </summary>
        public static Belsalia.Extand.ResultData DoEdit(int LevelId, string Name, string Remark, bool Lock, bool SetConfig, bool SetUser, bool SetRegister, bool SetFile, long Capacity, bool IsDefault, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                DbLevel Config = SqlDbLevel.Detail(LevelId);
                if (Config == null)
                {
                    Result.Result = 3;
                    Result.Message = "您要修改的用户分级不存在或已删除";
                }
                else
                {
                    Config.Name = Name;
                    Config.Remark = Remark;
                    Config.Lock = Lock;
                    // For a level whose stored Type is DbOwner.Manager, the four permission flags
                    // are forced to true whatever was passed in; Name, Remark, Lock, Capacity and
                    // IsDefault are still taken from the arguments.
                    Config.SetConfig = Config.Type == (int)DbOwner.Manager ? true : SetConfig;
                    Config.SetUser = Config.Type == (int)DbOwner.Manager ? true : SetUser;
                    Config.SetRegister = Config.Type == (int)DbOwner.Manager ? true : SetRegister;
                    Config.SetFile = Config.Type == (int)DbOwner.Manager ? true : SetFile;
                    Config.Capacity = Capacity;
                    Config.IsDefault = IsDefault;
                    Result = SqlDbLevel.Edit(Config);
                    if (Result.Result == 0)
                    {
                        Result.Message = "修改用户分级信息（" + Name + "）成功";
                        Log.Append(Name, "修改用户分级（" + Name + "）信息", User.GetTicket(true).UserId, Current.UserAddress, LevelId, 5, 4, 0);
                    }
                }
            }
            else
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        /// <summary>
        /// Moves users from the LevelId level to the TargetId level. Both levels are loaded first
        /// so the reply can say which one is missing. The source is checked first (Result 2), then
        /// the target (Result 1); a failed VerityId check gives 3.
        /// </summary>
        public static Belsalia.Extand.ResultData DoMove(int LevelId, int TargetId, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                DbLevel SourceConfig = SqlDbLevel.Detail(LevelId);
                DbLevel TargetConfig = SqlDbLevel.Detail(TargetId);
                if (SourceConfig == null)
                {
                    Result.Result = 2;
                    Result.Message = "源分级不存在或已删除";
                }
                else if (TargetConfig == null)
                {
                    Result.Result = 1;
                    Result.Message = "目标分级不存在或已删除";
                }
                else
                {
                    Result = SqlDbLevel.Move(LevelId, TargetId);
                    if (Result.Result == 0)
                    {
                        Result.Message = "转移（" + SourceConfig.Name + "）用户至目标分级（" + TargetConfig.Name + "）成功";
                        // The log entry is filed under the source level's id, and both names
                        // appear in the text.
                        Log.Append(SourceConfig.Name, "转移（" + SourceConfig.Name + "）用户至目标分级（" + TargetConfig.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, LevelId, 5, 4, 0);
                    }
                }
            }
            else
            {
                Result.Result = 3;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        /// <summary>
        /// Same order as the extension delete: a failed check returns 4 before any read, a missing
        /// level returns 3, and the name is read before deletion so it can appear in the message
        /// and the log.
        /// </summary>
        public static Belsalia.Extand.ResultData DoDelete(int LevelId, string VerityId)
        {
            ResultData Result = new ResultData();
            if (!Common.GetVerityId(VerityId))
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
                return Result;
            }
            DbLevel Config = SqlDbLevel.Detail(LevelId);
            if (Config == null)
            {
                Result.Result = 3;
                Result.Message = "您要删除的用户分级不存在或已删除";
            }
            else
            {
                Result = SqlDbLevel.Delete(LevelId);
                if (Result.Result == 0)
                {
                    Result.Message = "删除用户分级（" + Config.Name + "）成功";
                    Log.Append(Config.Name, "删除用户分级（" + Config.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, LevelId, 5, 2, 0);
                }
            }
            return Result;
        }
    }
}
