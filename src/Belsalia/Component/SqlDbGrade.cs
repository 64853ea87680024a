/*
 * Runs the user-group stored procedures, each static call using a fresh SqlDb connection that is
 * closed and disposed before returning. Id lookups and List pass results straight through, and
 * Detail maps the first reader row onto a DbGrade or returns null. Each write turns the
 * procedure's integer code into a ResultData with a matching Chinese message, where 0 means
 * success and any unlisted code gives the unknown-error text.
 */
using Belsalia.Data;
using Belsalia.Extand;
using System.Data.SqlClient;

namespace Belsalia.Component
{
    /// <summary>
    /// 数据库操作 类别：用户分组
    /// </summary>
    public class SqlDbGrade
    {
        /// <summary>
        /// Returns the integer ET_GRADE_GETID yields for the name, unchanged.
        /// </summary>
        public static int GetId(string Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Name", Name)
			};
            int TheId = Db.RunProc("ET_GRADE_GETID", PA);
            Db.Close();
            Db.Dispose();
            return TheId;
        }

        public static DbGrade Detail(int GradeId)
        {
            DbGrade TheGrade;
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader SDR;
            SqlParameter[] PA = 
			{
				new SqlParameter("GradeId", GradeId)
			};
            Db.RunProc("ET_GRADE_DETAIL", PA, out SDR);
            // Columns are read by position as GradeId, Name, Remark, Users, then IsDefault, which
            // is true only when the stored value is exactly 1.
            if (SDR.Read())
            {
                TheGrade = new DbGrade();
                TheGrade.GradeId = Base.ToInt(SDR.GetValue(0));
                TheGrade.Name = Base.ToString(SDR.GetValue(1));
                TheGrade.Remark = Base.ToString(SDR.GetValue(2));
                TheGrade.Users = Base.ToInt(SDR.GetValue(3));
                TheGrade.IsDefault = Base.ToInt(SDR.GetValue(4)) == 1;
            }
            else
            {
                TheGrade = null;
            }
            Db.Close();
            Db.Dispose();
            return TheGrade;
        }

        /// <summary>
        /// Creates a group with IsDefault sent as a bool; code 1 is a duplicate name and code 2 an
        /// empty name.
        /// </summary>
        public static ResultData Add(DbGrade NewGrade)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Name", NewGrade.Name),
				new SqlParameter("Remark", NewGrade.Remark),
                new SqlParameter("IsDefault", NewGrade.IsDefault)
			};
            int RST = Db.RunProc("ET_GRADE_ADD", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "添加用户分组成功"; break;
                case 1: RD.Message = "用户分组（" + NewGrade.Name + "）已存在"; break;
                case 2: RD.Message = "用户分组名称不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Applies the same name checks as Add, keyed by GradeId; code 1 means another group
        /// already uses the name.
        /// </summary>
        public static ResultData Edit(DbGrade TheGrade)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("GradeId", TheGrade.GradeId),
				new SqlParameter("Name", TheGrade.Name),
				new SqlParameter("Remark", TheGrade.Remark),
                new SqlParameter("IsDefault", TheGrade.IsDefault)
			};
            int RST = Db.RunProc("ET_GRADE_EDIT", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "修改用户分组信息成功"; break;
                case 1: RD.Message = "用户分组（" + TheGrade.Name + "）已被使用"; break;
                case 2: RD.Message = "用户分组名称不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Moves the users of GradeId into TargetId; code 1 means the target group is missing or
        /// deleted.
        /// </summary>
        public static ResultData Move(int GradeId, int TargetId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("GradeId", GradeId),
                new SqlParameter("TargetId", TargetId)
			};
            int RST = Db.RunProc("ET_GRADE_MOVE", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "转移用户至目标分组成功"; break;
                case 1: RD.Message = "目标用户分组不存在或已删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// A group is removed only when the procedure returns 0; code 2 refuses the default group
        /// and code 3 a group that still has users, which Move can empty first.
        /// </summary>
        public static ResultData Delete(int GradeId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("GradeId", GradeId)
			};
            int RST = Db.RunProc("ET_GRADE_DELETE", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "删除用户分组成功"; break;
                case 1: RD.Message = "用户分组不存在或已删除"; break;
                case 2: RD.Message = "默认用户分组不能删除"; break;
                case 3: RD.Message = "用户分组还有用户不能删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Fills an SDataSet with all groups through the RunProc overload that takes no parameters.
        /// </summary>
        public static SDataSet List()
        {
            SDataSet SDT = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            Db.RunProc("ET_GRADE_LIST", ref SDT);
            Db.Close();
            Db.Dispose();
            return SDT;
        }
    }
}
