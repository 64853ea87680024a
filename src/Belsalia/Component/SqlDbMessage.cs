/*
 * Stores, reads, pages and deletes messages and their file attachments by calling stored
 * procedures, each method opening its own SqlDb from Setting.ConnectionString and closing and
 * disposing it before returning. Add and AddFile are separate calls, and Add does not hand back
 * the new id, so attaching files needs a message id from elsewhere; GetId looks one up by name,
 * receiver and sender. Write methods translate the procedure's integer result into a ResultData
 * message, Detail maps one row onto a DbMessage, and the list methods return datasets with
 * RecordCount set.
 */
using System.Data;
using System.Data.SqlClient;

namespace Belsalia.Component
{
    public class SqlDbMessage
    {
        /// <summary>
        /// Returns whatever int ET_MESSAGE_GETID yields for the name, receiver and sender triple.
        /// </summary>
        public static int GetId(string Name, int RecvId, int SendId)
        {
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("Name", Name),
                new SqlParameter("RecvId", RecvId),
                new SqlParameter("SendId", SendId)
            };
            int MyReturn = MyDb.RunProc("ET_MESSAGE_GETID", MySP);
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// Returns null when the procedure yields no row; otherwise columns 0 to 10 are read by
        /// position, so their order must match the procedure's select list.
        /// </summary>
        public static DbMessage Detail(int MessageId)
        {
            DbMessage MyReturn;
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlDataReader MyDR;
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("MessageId", MessageId) };
            MyDb.RunProc("ET_MESSAGE_DETAIL", MySP, out MyDR);
            if (MyDR.Read())
            {
                MyReturn = new DbMessage();
                MyReturn.MessageId = Belsalia.Base.ToInt(MyDR.GetValue(0));
                MyReturn.Name = Belsalia.Base.ToString(MyDR.GetValue(1));
                MyReturn.Remark = Belsalia.Base.ToString(MyDR.GetValue(2));
                MyReturn.RecvId = Belsalia.Base.ToInt(MyDR.GetValue(3));
                MyReturn.RecvUsername = Belsalia.Base.ToString(MyDR.GetValue(4));
                MyReturn.SendId = Belsalia.Base.ToInt(MyDR.GetValue(5));
                MyReturn.SendUsername = Belsalia.Base.ToString(MyDR.GetValue(6));
                MyReturn.State = Belsalia.Base.ToInt(MyDR.GetValue(7));
                MyReturn.Files = Belsalia.Base.ToInt(MyDR.GetValue(8));
                MyReturn.First = Belsalia.Base.ToDateTime(MyDR.GetValue(9));
                MyReturn.Last = Belsalia.Base.ToDateTime(MyDR.GetValue(10));
                MyDR.Close();
            }
            else
                MyReturn = null;
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// Files is sent as the caller gives it; it is not derived from attachments, which AddFile
        /// records in separate calls.
        /// </summary>
        public static Belsalia.Extand.ResultData Add(string Name, string Remark, int RecvId, int SendId, int Files)
        {
            int MessageId = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            // Remark is capped by Base.Length: a 4500-character remark is cut with
            // Base.SubString(Remark, 4000) before sending, while one of exactly 4000 goes through
            // unchanged.
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("Name", Name),
                new SqlParameter("Remark", Belsalia.Base.Length(Remark) > 4000 ? Belsalia.Base.SubString(Remark, 4000) : Remark),
                new SqlParameter("RecvId", RecvId),
                new SqlParameter("SendId", SendId),
                new SqlParameter("Files", Files)
            };
            // MessageId is filled by reference, but only Result reaches the caller: 0 reports that
            // the new message was sent, and any other value a generic unknown-error message.
            int Result = MyDb.RunProc("ET_MESSAGE_ADD", MySP, ref MessageId);
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "发送新消息成功";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Links one resource to a message; RecordId is filled by reference, but the caller only
        /// gets Result, where 0 means the attachment was added.
        /// </summary>
        public static Belsalia.Extand.ResultData AddFile(int MessageId, int ResourceId, int ResourceType)
        {
            int RecordId = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("MessageId", MessageId),
                new SqlParameter("ResourceId", ResourceId),
                new SqlParameter("ResourceType", ResourceType)
            };
            int Result = MyDb.RunProc("ET_MESSAGE_FILE_ADD", MySP, ref RecordId);
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "添加消息附件成功";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Rows is filled by reference but does not affect the outcome; Result 1 means the message
        /// does not exist or was already deleted.
        /// </summary>
        public static Belsalia.Extand.ResultData Delete(int MessageId)
        {
            int Rows = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("MessageId", MessageId) };
            int Result = MyDb.RunProc("ET_MESSAGE_DELETE", MySP, ref Rows);
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "消息删除成功";
                    break;
                case 1:
                    MyReturn.Message = "消息不存在或已删除";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Key, OwnerId and State filter the list, PageId and PageSize select the page, and the
        /// count RunProc returns is set on the dataset.
        /// </summary>
        public static Belsalia.Data.SDataSet List(string Key, int OwnerId, int State, int PageId, int PageSize)
        {
            Belsalia.Data.SDataSet MyDS = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] 
            {
                new SqlParameter("Key", Key),
                new SqlParameter("OwnerId", OwnerId),
                new SqlParameter("State", State)
            };
            int RecordCount = MyDb.RunProc("ET_MESSAGE_LIST", PageId, PageSize, MySP, ref MyDS);
            MyDb.Close();
            MyDb.Dispose();
            MyDS.RecordCount = RecordCount;
            return MyDS;
        }
        /// <summary>
        /// Attachments are fetched without paging, through the RunProc overload that takes no page
        /// arguments, and the returned count is stored on RecordCount.
        /// </summary>
        public static Belsalia.Data.SDataSet GetFiles(int MessageId)
        {
            Belsalia.Data.SDataSet MyDS = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[]
            {
                new SqlParameter("MessageId", MessageId)
            };
            int RecordCount = MyDb.RunProc("ET_MESSAGE_FILE_LIST", MySP, ref MyDS);
            MyDb.Close();
            MyDb.Dispose();
            MyDS.RecordCount = RecordCount;
            return MyDS;
        }
    }
}
