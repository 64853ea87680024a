/*
 * Reads and writes user accounts through stored procedures, each call opening its own SqlDb from
 * Setting.ConnectionString and closing and disposing it before returning, so no connection is
 * shared between methods. Passwords are encrypted with Belsalia.Security before Add and Edit send
 * them, and decrypted again when Detail reads them. Extended attributes travel as a hash table of
 * comma-joined strings: Detail builds it from ET_USER_GETITEM rows, and Add and Edit split each
 * entry on commas and store every piece with ET_USER_SETITEM. Add, Edit and Delete map the
 * procedure's integer result to a ResultData message, and the List overloads and Stats return
 * datasets with RecordCount set.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Belsalia.Component
{
    public class SqlDbUser
    {
        /// <summary>
        /// The username is trimmed before the lookup, the same way Add trims it before storing; the
        /// int RunProc returns is handed back as is.
        /// </summary>
        public static int GetId(string Username)
        {
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("Username", Username.Trim()) };
            int MyReturn = MyDb.RunProc("ET_USER_GETID", MySP);
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// ET_USER_GETCOUNT takes no parameters, so an empty array is passed.
        /// </summary>
        public static int GetCount()
        {
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { };
            int MyReturn = MyDb.RunProc("ET_USER_GETCOUNT", MySP);
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// Reads the first column of the first row as a long; when the procedure returns no row the
        /// result is 0.
        /// </summary>
        public static long GetUsed(string OwnerIP)
        {
            long MyReturn;
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlDataReader MyDR;
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("OwnerIP", OwnerIP) };
            MyDb.RunProc("ET_USER_GETUSED", MySP, out MyDR);
            if (MyDR.Read())
            {
                MyReturn = Belsalia.Base.ToLong(MyDR.GetValue(0));
                MyDR.Close();
            }
            else
                MyReturn = 0;
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// Returns null when ET_USER_DETAIL yields no row. Columns are read by position 0 to 15, so
        /// the assignments here must follow the procedure's select list.
        /// </summary>
        public static DbUser Detail(int UserId, bool HasExtand)
        {
            DbUser MyReturn;
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlDataReader MyDR;
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("UserId", UserId) };
            MyDb.RunProc("ET_USER_DETAIL", MySP, out MyDR);
            if (MyDR.Read())
            {
                MyReturn = new DbUser();
                MyReturn.UserId = Belsalia.Base.ToInt(MyDR.GetValue(0));
                MyReturn.GradeId = Belsalia.Base.ToInt(MyDR.GetValue(1));
                MyReturn.LevelId = Belsalia.Base.ToInt(MyDR.GetValue(2));
                MyReturn.Username = Belsalia.Base.ToString(MyDR.GetValue(3));
                // A null stored password becomes an empty string; anything else goes through
                // Security.Decrypt, the counterpart of the Encrypt call in Add and Edit.
                MyReturn.Password = Belsalia.Base.IsNull(MyDR.GetValue(4)) ? "" : Belsalia.Security.Decrypt(MyDR.GetValue(4).ToString(), null);
                MyReturn.Email = Belsalia.Base.ToString(MyDR.GetValue(5));
                MyReturn.Sex = Belsalia.Base.ToInt(MyDR.GetValue(6));
                MyReturn.Birthday = Belsalia.Base.ToDateTime(MyDR.GetValue(7));
                MyReturn.Capacity = Belsalia.Base.ToLong(MyDR.GetValue(8));
                MyReturn.Used = Belsalia.Base.ToLong(MyDR.GetValue(9));
                MyReturn.Header = Belsalia.Base.ToString(MyDR.GetValue(10));
                MyReturn.State = Belsalia.Base.ToInt(MyDR.GetValue(11));
                MyReturn.IP = Belsalia.Base.ToString(MyDR.GetValue(12));
                MyReturn.First = Belsalia.Base.ToDateTime(MyDR.GetValue(13));
                MyReturn.Last = Belsalia.Base.ToDateTime(MyDR.GetValue(14));
                MyReturn.Messages = Belsalia.Base.ToInt(MyDR.GetValue(15));
                // A SqlConnection normally allows only one open data reader, so the reader is
                // closed before the second procedure runs on the same SqlDb.
                MyDR.Close();
                // When HasExtand is false, Extand is left null rather than empty, and null is also
                // what Edit treats as having no extended data.
                if (HasExtand)
                {
                    MyReturn.Extand = new Belsalia.Data.SHashTable();
                    Belsalia.Data.SDataSet MyDS = new Belsalia.Data.SDataSet();
                    MySP = new SqlParameter[] { new SqlParameter("UserId", UserId) };
                    MyDb.RunProc("ET_USER_GETITEM", MySP, ref MyDS);
                    for (int I = 0; I < MyDS.RowCount; I++)
                    {
                        // Rows sharing an ExtandName are folded into one comma-joined value in row
                        // order; rows (Hobby, chess) then (Hobby, go) give Extand["Hobby"] =
                        // "chess,go".
                        if (MyReturn.Extand.ContainsKey(MyDS.GetString(I, "ExtandName")))
                            MyReturn.Extand[MyDS.GetString(I, "ExtandName")] = MyReturn.Extand[MyDS.GetString(I, "ExtandName")] + "," + MyDS.GetString(I, "ExtandValue");
                        else
                            MyReturn.Extand.Add(MyDS.GetString(I, "ExtandName"), MyDS.GetString(I, "ExtandValue"));
                    }
                }
                else
                    MyReturn.Extand = null;
            }
            else
                MyReturn = null;
            MyDb.Close();
            MyDb.Dispose();
            return MyReturn;
        }
        /// <summary>
        /// The username is trimmed and the password encrypted, or sent as an empty string when
        /// null, before ET_USER_ADD runs; the new UserId is filled by reference.
        /// </summary>
        public static Belsalia.Extand.ResultData Add(DbUser NewUser)
        {
            int UserId = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { 
                new SqlParameter("Username", Belsalia.Base.ToString(NewUser.Username).Trim()),
                new SqlParameter("Password", Belsalia.Base.IsNull(NewUser.Password) ? "" : Belsalia.Security.Encrypt(NewUser.Password, null)),
                new SqlParameter("Email", NewUser.Email),
                new SqlParameter("Sex", NewUser.Sex),
                new SqlParameter("Birthday", NewUser.Birthday),
                new SqlParameter("Header", NewUser.Header),
                new SqlParameter("State", NewUser.State),
                new SqlParameter("GradeId", NewUser.GradeId),
                new SqlParameter("LevelId", NewUser.LevelId),
                new SqlParameter("IP", NewUser.IP)
            };
            int Result = MyDb.RunProc("ET_USER_ADD", MySP, ref UserId);
            // Extended items are written only when the add produced a positive id. Each value is
            // split on commas and stored as its own ET_USER_SETITEM call keyed by the trimmed
            // username rather than the id, so "chess,go" becomes two items and a single value
            // containing a comma is stored as several.
            if (UserId > 0)
            {
                if (NewUser.Extand != null)
                {
                    foreach (string T in NewUser.Extand.Keys)
                    {
                        string[] Values = NewUser.Extand.GetString(T).Split(',');
                        foreach (string V in Values)
                        {
                            MySP = new SqlParameter[]
                            {
                                new SqlParameter("Username", Belsalia.Base.ToString(NewUser.Username).Trim()),
                                new SqlParameter("ExtandName", T),
                                new SqlParameter("ExtandValue", V)
                            };
                            // The return value is ignored, so Result below reflects only
                            // ET_USER_ADD.
                            MyDb.RunProc("ET_USER_SETITEM", MySP);
                        }
                    }
                }
            }
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            // 0 is success, 1 a username already in use, 2 an empty username; any other value
            // gives a generic unknown-error message.
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "注册新用户（" + NewUser.Username + "）成功";
                    break;
                case 1:
                    MyReturn.Message = "用户名（" + NewUser.Username + "）已被使用";
                    break;
                case 2:
                    MyReturn.Message = "用户名不能为空";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Sends every editable field, including Capacity and Last, plus HasExtand as 1 when Extand
        /// is set and 0 when it is null; the username is sent as given, without trimming.
        /// </summary>
        public static Belsalia.Extand.ResultData Edit(DbUser TheUser)
        {
            int UserId = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] {
                new SqlParameter("UserId", TheUser.UserId),
                new SqlParameter("Username", TheUser.Username),
                new SqlParameter("Password", Belsalia.Base.IsNull(TheUser.Password) ? "" : Belsalia.Security.Encrypt(TheUser.Password, null)),
                new SqlParameter("Email", TheUser.Email),
                new SqlParameter("Sex", TheUser.Sex),
                new SqlParameter("Birthday", TheUser.Birthday),
                new SqlParameter("Header", TheUser.Header),
                new SqlParameter("State", TheUser.State),
                new SqlParameter("GradeId", TheUser.GradeId),
                new SqlParameter("LevelId", TheUser.LevelId),
                new SqlParameter("Capacity", TheUser.Capacity),
                new SqlParameter("IP", TheUser.IP),
                new SqlParameter("HasExtand", TheUser.Extand == null ? 0 : 1),
                new SqlParameter("Last", TheUser.Last)
            };
            int Result = MyDb.RunProc("ET_USER_EDIT", MySP, ref UserId);
            // As in Add, extended items are written only when UserId comes back positive, and each
            // comma-separated piece becomes one ET_USER_SETITEM call keyed by username.
            if (UserId > 0)
            {
                if (TheUser.Extand != null)
                {
                    foreach (string T in TheUser.Extand.Keys)
                    {
                        string[] Values = TheUser.Extand.GetString(T).Split(',');
                        foreach (string V in Values)
                        {
                            MySP = new SqlParameter[]
                            {
                                new SqlParameter("Username", TheUser.Username),
                                new SqlParameter("ExtandName", T),
                                new SqlParameter("ExtandValue", V)
                            };
                            MyDb.RunProc("ET_USER_SETITEM", MySP);
                        }
                    }
                }
            }
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            // These codes differ from Add: 1 means the user's capacity exceeds the system total, 2
            // a username already in use, 3 an empty username, and anything else an unknown error.
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "用户（" + TheUser.Username + "）信息修改成功";
                    break;
                case 1:
                    MyReturn.Message = "用户（" + TheUser.Username + "）空间不能大于系统的总空间";
                    break;
                case 2:
                    MyReturn.Message = "用户名（" + TheUser.Username + "）已被使用";
                    break;
                case 3:
                    MyReturn.Message = "用户名不能为空";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// Rows is filled by reference but only Result decides the message; 1 means the user does
        /// not exist or was already deleted.
        /// </summary>
        public static Belsalia.Extand.ResultData Delete(int UserId)
        {
            int Rows = 0;
            Belsalia.Extand.ResultData MyReturn = new Belsalia.Extand.ResultData();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("UserId", UserId) };
            int Result = MyDb.RunProc("ET_USER_DELETE", MySP, ref Rows);
            MyDb.Close();
            MyDb.Dispose();
            MyReturn.Result = Result;
            switch (Result)
            {
                case 0:
                    MyReturn.Message = "用户删除成功";
                    break;
                case 1:
                    MyReturn.Message = "用户不存在或已删除";
                    break;
                default:
                    MyReturn.Message = "发生未知错误";
                    break;
            }
            return MyReturn;
        }
        /// <summary>
        /// ET_USER_STAT fills UserDs through the non-paged RunProc overload, and its returned count
        /// is stored on RecordCount.
        /// </summary>
        public static Belsalia.Data.SDataSet Stats(int UserId)
        {
            Belsalia.Data.SDataSet UserDs = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { new SqlParameter("UserId", UserId) };
            int RecordCount = MyDb.RunProc("ET_USER_STAT", MySP, ref UserDs);
            MyDb.Close();
            MyDb.Dispose();
            UserDs.RecordCount = RecordCount;
            return UserDs;
        }
        /// <summary>
        /// Key, the HasExtand flag, grade, level and Order go to ET_USER_LIST as filters along with
        /// DefaultHeader, while PageId and PageSize select the page.
        /// </summary>
        public static Belsalia.Data.SDataSet List(string Key, bool HasExtand, int GradeId, int LevelId, int PageId, int PageSize, string Order, string DefaultHeader)
        {
            Belsalia.Data.SDataSet UserDs = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { 
                new SqlParameter("Key", Key), 
                new SqlParameter("Extand", HasExtand),
                new SqlParameter("GradeId", GradeId),
                new SqlParameter("LevelId", LevelId),
                new SqlParameter("Order", Order),
                new SqlParameter("DefaultHeader", DefaultHeader)
            };
            int RecordCount = MyDb.RunProc("ET_USER_LIST", PageId, PageSize, MySP, ref UserDs);
            MyDb.Close();
            MyDb.Dispose();
            UserDs.RecordCount = RecordCount;
            return UserDs;
        }
        /// <summary>
        /// Overloads are chosen by argument count: this five-argument form runs ET_USER_SAME,
        /// filtered by grade and level.
        /// </summary>
        public static Belsalia.Data.SDataSet List(int GradeId, int LevelId, int PageId, int PageSize, string DefaultHeader)
        {
            Belsalia.Data.SDataSet UserDs = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] { 
                new SqlParameter("GradeId", GradeId),
                new SqlParameter("LevelId", LevelId),
                new SqlParameter("DefaultHeader", DefaultHeader)
            };
            int RecordCount = MyDb.RunProc("ET_USER_SAME", PageId, PageSize, MySP, ref UserDs);
            MyDb.Close();
            MyDb.Dispose();
            UserDs.RecordCount = RecordCount;
            return UserDs;
        }
        /// <summary>
        /// This four-argument overload runs ET_USER_ONLINE, passing Minute and DefaultHeader as its
        /// only procedure parameters.
        /// </summary>
        public static Belsalia.Data.SDataSet List(int Minute, int PageId, int PageSize, string DefaultHeader)
        {
            Belsalia.Data.SDataSet UserDs = new Belsalia.Data.SDataSet();
            Belsalia.Data.SqlDb MyDb = new Belsalia.Data.SqlDb(Setting.ConnectionString);
            SqlParameter[] MySP = new SqlParameter[] {
                new SqlParameter("Minute", Minute),
                new SqlParameter("DefaultHeader", DefaultHeader)
            };
            int RecordCount = MyDb.RunProc("ET_USER_ONLINE", PageId, PageSize, MySP, ref UserDs);
            MyDb.Close();
            MyDb.Dispose();
            UserDs.RecordCount = RecordCount;
            return UserDs;
        }
    }
}
