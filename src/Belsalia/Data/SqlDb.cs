/*
 * Holds one open SQL Server connection per instance and runs stored procedures through a shared
 * Prepare step, which converts null parameter values to DBNull and appends a return-value
 * parameter. Callers construct it, call one or more RunProc overloads, then call Close and
 * Dispose, as SqlDbFolder does. The instance tracks at most one reader: Prepare and Close both
 * close it, so a reader handed out by the out-parameter overload stays usable only until the next
 * call on the same instance. The SDataSet overloads read every row but store only the requested
 * slice.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Belsalia.Data
{
    /// <summary>
    /// 存储过程调用。每个存储过程的最后一个参数为 ReturnValue（T-SQL 的 RETURN 值），
    /// 这里以方向为 ReturnValue 的参数取回；null 参数按 DBNull 传递。
    /// 分页在这里完成：存储过程返回全部记录，只取第 PageId 页（从 1 开始）。
    /// </summary>
    public class SqlDb : IDisposable
    {
        private SqlConnection Connection;
        /// <summary>
        /// Remembers the reader from the out SqlDataReader overload so that Prepare or Close can
        /// close it; readers consumed by Fill are closed there and never stored here.
        /// </summary>
        private SqlDataReader Reader;

        public SqlDb(string ConnectionString)
        {
            Connection = new SqlConnection(ConnectionString);
            // The connection opens in the constructor, so connection failures surface when the
            // object is created.
            Connection.Open();
        }

        private SqlCommand Prepare(string ProcName, SqlParameter[] Parameters, out SqlParameter Return)
        {
            // Without MARS a connection serves only one open reader, so a leftover reader must be
            // closed before a new command runs on the connection.
            if (Reader != null) { Reader.Close(); Reader = null; }
            SqlCommand Command = new SqlCommand(ProcName, Connection);
            Command.CommandType = CommandType.StoredProcedure;
            foreach (SqlParameter Parameter in Parameters ?? new SqlParameter[0])
            {
                // The caller's parameter object is changed so that null is sent as SQL NULL; a
                // SqlParameter can belong to only one command, so each Param array serves a single
                // call.
                if (Parameter.Value == null) Parameter.Value = DBNull.Value;
                Command.Parameters.Add(Parameter);
            }
            // Added last and read after execution to get the procedure's RETURN integer.
            Return = new SqlParameter("ReturnValue", SqlDbType.Int);
            Return.Direction = ParameterDirection.ReturnValue;
            Command.Parameters.Add(Return);
            return Command;
        }

        private static int Fill(SqlDataReader Reader, SDataSet Data, int Skip, int Take)
        {
            DataTable Table = new DataTable();
            for (int i = 0; i < Reader.FieldCount; i++)
                Table.Columns.Add(Reader.GetName(i), Reader.GetFieldType(i));
            int Count = 0;
            while (Reader.Read())
            {
                // Every row is read and counted, but only rows whose index falls in [Skip, Skip +
                // Take) are stored; a Take of -1 keeps them all, and Skip 20 with Take 10 keeps
                // rows 20 to 29.
                if (Count >= Skip && (Take < 0 || Count < Skip + Take))
                {
                    object[] Values = new object[Reader.FieldCount];
                    Reader.GetValues(Values);
                    Table.Rows.Add(Values);
                }
                Count++;
            }
            Reader.Close();
            // Clears any earlier tables so that the result is always Tables[0].
            Data.Tables.Clear();
            Data.Tables.Add(Table);
            // Counts every row read, not only the rows stored.
            return Count;
        }

        public int RunProc(string ProcName, SqlParameter[] Parameters)
        {
            SqlParameter Return;
            Prepare(ProcName, Parameters, out Return).ExecuteNonQuery();
            // A null or DBNull return reads as 0, the same as a success code.
            return Base.ToInt(Return.Value);
        }

        public int RunProc(string ProcName, SqlParameter[] Parameters, ref int Value)
        {
            SqlParameter Return;
            // Value receives the number of affected rows from ExecuteNonQuery.
            Value = Prepare(ProcName, Parameters, out Return).ExecuteNonQuery();
            return Base.ToInt(Return.Value);
        }

        public int RunProc(string ProcName, out SqlDataReader DataReader)
        {
            return RunProc(ProcName, null, out DataReader);
        }

        public int RunProc(string ProcName, SqlParameter[] Parameters, out SqlDataReader DataReader)
        {
            SqlParameter Return;
            DataReader = Reader = Prepare(ProcName, Parameters, out Return).ExecuteReader();
            // A return parameter is filled only after its reader is closed, so this overload
            // returns 0 and the caller reads the rows from DataReader.
            return 0;
        }

        public int RunProc(string ProcName, ref SDataSet Data)
        {
            return RunProc(ProcName, null, ref Data);
        }

        public int RunProc(string ProcName, SqlParameter[] Parameters, ref SDataSet Data)
        {
            SqlParameter Return;
            Fill(Prepare(ProcName, Parameters, out Return).ExecuteReader(), Data, 0, -1);
            // Fill has already closed the reader, so Return.Value is available here.
            return Base.ToInt(Return.Value);
        }

        /// <summary>
        /// 只填入第 PageId 页，返回总记录数
        /// </summary>
        public int RunProc(string ProcName, int PageId, int PageSize, SqlParameter[] Parameters, ref SDataSet Data)
        {
            SqlParameter Return;
            // PageId 3 with PageSize 20 skips 40 rows and keeps 20, and a PageSize of 0 or less
            // keeps every row; the total from Fill is returned and the procedure's RETURN value is
            // not used.
            return Fill(Prepare(ProcName, Parameters, out Return).ExecuteReader(), Data, PageSize > 0 ? (Math.Max(PageId, 1) - 1) * PageSize : 0, PageSize > 0 ? PageSize : -1);
        }

        /// <summary>
        /// 同时关闭尚未关闭的读取器
        /// </summary>
        public void Close()
        {
            if (Reader != null) { Reader.Close(); Reader = null; }
            if (Connection != null) Connection.Close();
        }

        public void Dispose()
        {
            Close();
            // Close runs first, and Connection is set to null so that a second Dispose does
            // nothing.
            if (Connection != null) { Connection.Dispose(); Connection = null; }
        }
    }
}
