/*
 * Writes operation log records and pages through them by calling stored procedures on a fresh
 * SqlDb built from Setting.ConnectionString, which each method closes and disposes before
 * returning. Add turns the procedure's integer result into a ResultData with a matching message.
 * List returns a dataset with its record count attached.
 */
using System.Data.SqlClient;

namespace Belsalia.Component
{
    public class SqlDbLog
    {
        /// <summary>
        /// Minute goes to the procedure and is also used in the message for result 1, which says
        /// the same user may not repeat the operation within that span; for Minute 5 the text is
        /// built from Base.ToTime(300).
        /// </summary>
        public static Belsalia.Extand.ResultData Add(DbLog NewLog, int Minute)
        {
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            // Every DbLog property plus Minute becomes a named parameter, passed through without
            // any conversion.
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("Name", NewLog.Name),
                new SqlParameter("Remark", NewLog.Remark),
                new SqlParameter("OwnerId", NewLog.OwnerId),
                new SqlParameter("OwnerIP", NewLog.OwnerIP),
                new SqlParameter("RelationId", NewLog.RelationId),
                new SqlParameter("RelationType", NewLog.RelationType),
                new SqlParameter("OperateType", NewLog.OperateType),
                new SqlParameter("Minute", Minute)
            };
            int Result = MyDb.RunProc("ET_LOG_ADD", MySP);
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            // Result is kept unchanged on the return value; 0 means the log row was inserted, and
            // any value other than 0 or 1 gets a generic unknown-error message.
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "插入日志成功";
                    break;
                case 1:
                    MyReturn.Message = "同一个用户 " + Belsalia.Base.ToTime(Minute * 60) + " 内不能进行重复操作";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Each filter goes to ET_LOG_LIST as a named parameter, while PageId and PageSize go to
        /// the paged RunProc overload, which fills MyReturn by reference.
        /// </summary>
        public static Belsalia.Data.SDataSet List(int OwnerId, string OwnerIP, int RelationId, int RelationType, int OperateType, string StartDate, string EndDate, int GradeId, int PageId, int PageSize)
        {
            Belsalia.Data.SDataSet MyReturn = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("OwnerId", OwnerId),
                new SqlParameter("OwnerIP", OwnerIP),
                new SqlParameter("RelationId", RelationId),
                new SqlParameter("RelationType", RelationType),
                new SqlParameter("OperateType", OperateType),
                new SqlParameter("StartDate", StartDate),
                new SqlParameter("EndDate", EndDate),
                new SqlParameter("GradeId", GradeId)
            };

            int RecordCount = MyDb.RunProc("ET_LOG_LIST", PageId, PageSize, MySP, ref MyReturn);
            MyDb.Close();
            MyDb.Dispose();

            // The count RunProc returns is copied onto the dataset so callers receive it along
            // with the rows.
            MyReturn.RecordCount = RecordCount;
            return MyReturn;
        }
    }
}
