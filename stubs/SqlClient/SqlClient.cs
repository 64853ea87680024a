// Stand-in for SQL Server's client (System.Data.SqlClient): SQL Server can't be had here, so these
// few classes keep the names and the members that Belsalia.Data.SqlDb calls and hand every call on to
// MariaDB through MySqlConnector. Only called members exist. A parameter of direction ReturnValue
// (T-SQL's RETURN value) becomes the OUT parameter ReturnValue that every procedure ends with.
using System;
using System.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;
        public SqlConnection(string connectionString) { Inner = new MySqlConnection(connectionString); }
        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlParameter
    {
        internal MySqlParameter Inner;
        public string ParameterName;
        public SqlDbType SqlDbType;
        public ParameterDirection Direction = ParameterDirection.Input;
        private object value;

        /// <summary>
        /// SqlDbType stays Variant here instead of being inferred from the value as in SqlClient.
        /// </summary>
        public SqlParameter(string parameterName, object value) { ParameterName = parameterName; this.value = value; SqlDbType = SqlDbType.Variant; }
        public SqlParameter(string parameterName, SqlDbType dbType) { ParameterName = parameterName; SqlDbType = dbType; }
        /// <summary>
        /// Size, nullability, precision, scale and source column are dropped by this stub, whereas
        /// SqlClient keeps them on the parameter.
        /// </summary>
        public SqlParameter(string parameterName, SqlDbType dbType, int size, ParameterDirection direction, bool isNullable,
            byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        { ParameterName = parameterName; SqlDbType = dbType; Direction = direction; this.value = value; }

        /// <summary>Output values are read from the MariaDB parameter once the call (and its reader) is done.</summary>
        public object Value
        {
            get { return (Inner != null && Direction != ParameterDirection.Input) ? Inner.Value : value; }
            // A Value set after Add does not reach the MySqlConnector parameter built at Add,
            // unlike SqlClient, which sends the value held when the command runs.
            set { this.value = value; }
        }

        internal MySqlParameter ToMySql()
        {
            Inner = new MySqlParameter(ParameterName.TrimStart('@'), value ?? DBNull.Value);
            if (SqlDbType == SqlDbType.Int) Inner.MySqlDbType = MySqlDbType.Int32;
            Inner.Direction = Direction == ParameterDirection.ReturnValue ? ParameterDirection.Output : Direction;
            return Inner;
        }
    }

    public sealed class SqlParameterCollection
    {
        private readonly MySqlParameterCollection Inner;
        internal SqlParameterCollection(MySqlParameterCollection inner) { Inner = inner; }
        public SqlParameter Add(SqlParameter value) { Inner.Add(value.ToMySql()); return value; }
    }

    public sealed class SqlCommand
    {
        private readonly MySqlCommand Inner;
        public SqlCommand(string cmdText, SqlConnection connection)
        {
            Inner = new MySqlCommand(cmdText, connection.Inner);
            Parameters = new SqlParameterCollection(Inner.Parameters);
        }
        public SqlParameterCollection Parameters { get; private set; }
        public CommandType CommandType { get { return Inner.CommandType; } set { Inner.CommandType = value; } }
        public int ExecuteNonQuery() { return Inner.ExecuteNonQuery(); }
        public SqlDataReader ExecuteReader() { return new SqlDataReader(Inner.ExecuteReader()); }
    }

    public sealed class SqlDataReader : IDisposable
    {
        private readonly MySqlDataReader Inner;
        internal SqlDataReader(MySqlDataReader inner) { Inner = inner; }
        public int FieldCount { get { return Inner.FieldCount; } }
        public bool Read() { return Inner.Read(); }
        public object GetValue(int i) { return Inner.GetValue(i); }
        public int GetValues(object[] values) { return Inner.GetValues(values); }
        public string GetName(int i) { return Inner.GetName(i); }
        public Type GetFieldType(int i) { return Inner.GetFieldType(i); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
    }
}
