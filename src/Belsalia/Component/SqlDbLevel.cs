/*
 * Runs the user-level stored procedures through static methods that each open a SqlDb on
 * Setting.ConnectionString, run one procedure, then close and dispose it. Detail maps one reader
 * row onto DbLevel, including permission flags and a Capacity read as a long. Write methods pass
 * the procedure's integer code on as ResultData.Result along with a Chinese message for it. The
 * numbering differs from the user-group methods: here code 1 reports a capacity above the system
 * total and code 2 a duplicate name.
 */
using System;
using Belsalia.Data;
using Belsalia.Extand;
using System.Data.SqlClient;

namespace Belsalia.Component
{
    /// <summary>
    /// 数据库操作 类别：用户分级
    /// </summary>
    public class SqlDbLevel
    {
        /// <summary>
        /// Returns the integer ET_LEVEL_GETID yields for the name, as is.
        /// </summary>
        public static int GetId(string Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Name", Name)
			};
            int TheId = Db.RunProc("ET_LEVEL_GETID", PA);
            Db.Close();
            Db.Dispose();
            return TheId;
        }

        /// <summary>
        /// Looks a level up by its Type rather than by name and returns the integer
        /// ET_LEVEL_GETSPECIAL yields.
        /// </summary>
        public static int GetSpecial(int Type)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Type", Type)
			};
            int TheId = Db.RunProc("ET_LEVEL_GETSPECIAL", PA);
            Db.Close();
            Db.Dispose();
            return TheId;
        }

        public static DbLevel Detail(int LevelId)
        {
            DbLevel TheLevel;
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader SDR;
            SqlParameter[] PA = 
			{
				new SqlParameter("LevelId", LevelId)
			};
            Db.RunProc("ET_LEVEL_DETAIL", PA, out SDR);
            // Twelve columns are read by position, so the procedure must keep this order; each
            // flag is true only for a stored value of exactly 1.
            if (SDR.Read())
            {
                TheLevel = new DbLevel();
                TheLevel.LevelId = Base.ToInt(SDR.GetValue(0));
                TheLevel.Name = Base.ToString(SDR.GetValue(1));
                TheLevel.Remark = Base.ToString(SDR.GetValue(2));
                TheLevel.Type = Base.ToInt(SDR.GetValue(3));
                TheLevel.Lock = Base.ToInt(SDR.GetValue(4)) == 1;
                TheLevel.SetConfig = Base.ToInt(SDR.GetValue(5)) == 1;
                TheLevel.SetUser = Base.ToInt(SDR.GetValue(6)) == 1;
                TheLevel.SetRegister = Base.ToInt(SDR.GetValue(7)) == 1;
                TheLevel.SetFile = Base.ToInt(SDR.GetValue(8)) == 1;
                // Capacity is read through Base.ToLong rather than ToInt, unlike the other numeric
                // columns.
                TheLevel.Capacity = Base.ToLong(SDR.GetValue(9));
                TheLevel.Users = Base.ToInt(SDR.GetValue(10));
                TheLevel.IsDefault = Base.ToInt(SDR.GetValue(11)) == 1;
            }
            else
            {
                TheLevel = null;
            }
            Db.Close();
            Db.Dispose();
            return TheLevel;
        }

        /// <summary>
        /// Sends the four Set flags and IsDefault as bools and Capacity as held on the object; code
        /// 1 rejects a capacity larger than the system total, code 2 a duplicate name and code 3 an
        /// empty name.
        /// </summary>
        public static ResultData Add(DbLevel NewLevel)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Name", NewLevel.Name),
				new SqlParameter("Remark", NewLevel.Remark),
				new SqlParameter("Type", NewLevel.Type),
				new SqlParameter("SetConfig", NewLevel.SetConfig),
				new SqlParameter("SetUser", NewLevel.SetUser),
				new SqlParameter("SetRegister", NewLevel.SetRegister),
				new SqlParameter("SetFile", NewLevel.SetFile),
				new SqlParameter("Capacity", NewLevel.Capacity),
				new SqlParameter("IsDefault", NewLevel.IsDefault)
			};
            int RST = Db.RunProc("ET_LEVEL_ADD", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "添加用户分级成功"; break;
                case 1: RD.Message = "用户分级空间不能大于系统总空间"; break;
                case 2: RD.Message = "用户分级（" + NewLevel.Name + "）已存在"; break;
                case 3: RD.Message = "用户分级名称不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Uses the same validation and codes as Add, keyed by LevelId; Lock is not sent, so this
        /// call cannot change whether a level is locked.
        /// </summary>
        public static ResultData Edit(DbLevel TheLevel)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("LevelId", TheLevel.LevelId),
				new SqlParameter("Name", TheLevel.Name),
				new SqlParameter("Remark", TheLevel.Remark),
				new SqlParameter("Type", TheLevel.Type),
				new SqlParameter("SetConfig", TheLevel.SetConfig),
				new SqlParameter("SetUser", TheLevel.SetUser),
				new SqlParameter("SetRegister", TheLevel.SetRegister),
				new SqlParameter("SetFile", TheLevel.SetFile),
				new SqlParameter("Capacity", TheLevel.Capacity),
                new SqlParameter("IsDefault", TheLevel.IsDefault)
			};
            int RST = Db.RunProc("ET_LEVEL_EDIT", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "修改用户分级信息成功"; break;
                case 1: RD.Message = "用户分级空间不能大于系统总空间"; break;
                case 2: RD.Message = "用户分级（" + TheLevel.Name + "）已被使用"; break;
                case 3: RD.Message = "用户分级名称不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Moves users from LevelId to TargetId; code 1 means the target is missing or deleted, and
        /// code 2 forbids moving users into the anonymous-visitor level.
        /// </summary>
        public static ResultData Move(int LevelId, int TargetId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("LevelId", LevelId),
                new SqlParameter("TargetId", TargetId)
			};
            int RST = Db.RunProc("ET_LEVEL_MOVE", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "转移用户至目标分级成功"; break;
                case 1: RD.Message = "目标用户分级不存在或已删除"; break;
                case 2: RD.Message = "不能转移用户至匿名访客分级"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Deletion succeeds only on a return of 0; code 2 means the level is locked and code 3
        /// that it still has users, which Move can transfer first.
        /// </summary>
        public static ResultData Delete(int LevelId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("LevelId", LevelId)
			};
            int RST = Db.RunProc("ET_LEVEL_DELETE", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "删除用户分级成功"; break;
                case 1: RD.Message = "用户分级不存在或已删除"; break;
                case 2: RD.Message = "用户分级被锁定不能删除"; break;
                case 3: RD.Message = "用户分级还有用户不能删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }


        /// <summary>
        /// Fills an SDataSet with the levels through the parameterless RunProc overload, without
        /// storing a record count.
        /// </summary>
        public static SDataSet List()
        {
            SDataSet SDT = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            Db.RunProc("ET_LEVEL_LIST", ref SDT);
            Db.Close();
            Db.Dispose();
            return SDT;
        }
    }
}
