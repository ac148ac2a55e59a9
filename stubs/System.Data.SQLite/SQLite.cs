// Stand-in for System.Data.SQLite (the members that 004_Backup and 031_ChuckCore call), handing on to Microsoft.Data.Sqlite over SQLite3 Multiple Ciphers (SQLite3MC.PCLRaw.bundle).
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Takes a System.Data.SQLite connection string. "password" keys the database (SQLite3 Multiple Ciphers),
    /// "page size" and "synchronous" become pragmas, all run first on Open; a wrong password fails there.
    /// As in System.Data.SQLite, "double-quoted" strings are taken as string literals where no column has that name.
    /// </summary>
    public class SQLiteConnection : SqliteConnection
    {
        private readonly Collections.Generic.List<string> pragmas = new Collections.Generic.List<string>();

        public SQLiteConnection(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var builder = new SqliteConnectionStringBuilder { Pooling = false };
            foreach (string key in given.Keys)
            {
                string value = Convert.ToString(given[key]);
                switch (key.ToLowerInvariant())
                {
                    case "read only": if (bool.Parse(value)) builder.Mode = SqliteOpenMode.ReadOnly; break;
                    case "page size": pragmas.Add($"PRAGMA page_size={int.Parse(value)}"); break;
                    case "synchronous": pragmas.Add($"PRAGMA synchronous={value}"); break;
                    case "password": if (value.Length > 0) pragmas.Insert(0, $"PRAGMA key='{value.Replace("'", "''")}'"); break;
                    default: builder[key] = value; break;
                }
            }
            ConnectionString = builder.ToString();
        }

        private const int SQLITE_DBCONFIG_DQS_DML = 1013;

        [Runtime.InteropServices.DllImport("sqlite3mc")]
        private static extern int sqlite3_db_config(IntPtr db, int op, int value, IntPtr result);

        public override void Open()
        {
            base.Open();
            try
            {
                sqlite3_db_config(Handle.DangerousGetHandle(), SQLITE_DBCONFIG_DQS_DML, 1, IntPtr.Zero);
                foreach (string pragma in pragmas)
                    using (var cmd = CreateCommand()) { cmd.CommandText = pragma; cmd.ExecuteNonQuery(); }
            }
            catch { Close(); throw; }
        }
    }

    /// <summary>
    /// Errors of ExecuteNonQuery and ExecuteReader come out as SQLiteException.
    /// As System.Data.SQLite allows, commands may run on one connection from several threads (SQLite serializes them):
    /// the connection's list of its commands, which Microsoft.Data.Sqlite keeps unlocked, changes under a lock.
    /// </summary>
    public class SQLiteCommand : SqliteCommand
    {
        private static readonly object commandListLock = new object();

        public SQLiteCommand(string commandText) : base(commandText) { }

        public override SqliteConnection Connection
        {
            get => base.Connection;
            set { lock (commandListLock) base.Connection = value; }
        }

        protected override void Dispose(bool disposing)
        {
            lock (commandListLock) base.Dispose(disposing);
        }

        public override int ExecuteNonQuery()
        {
            try { return base.ExecuteNonQuery(); }
            catch (SqliteException e) { throw new SQLiteException(e); }
        }

        public new SQLiteDataReader ExecuteReader()
        {
            try { return new SQLiteDataReader(base.ExecuteReader()); }
            catch (SqliteException e) { throw new SQLiteException(e); }
        }
    }

    public static class SQLiteParameterExtensions
    {
        /// <summary>Parameters.Add(name, DbType) as System.Data.SQLite has it; the name may leave out its '@'.</summary>
        public static SqliteParameter Add(this SqliteParameterCollection parameters, string name, DbType type)
        {
            var parameter = new SqliteParameter { ParameterName = name, DbType = type };
            parameters.Add(parameter);
            return parameter;
        }
    }

    public enum SQLiteErrorCode
    {
        Ok = 0, Error = 1, Busy = 5, Locked = 6
    }

    public class SQLiteException : DbException
    {
        public SQLiteException(SqliteException inner) : base(inner.Message, inner)
        {
            ErrorCode = (SQLiteErrorCode)inner.SqliteErrorCode;
        }

        public new SQLiteErrorCode ErrorCode { get; }
    }

    public sealed class SQLiteDataReader : DbDataReader
    {
        private readonly SqliteDataReader reader;

        internal SQLiteDataReader(SqliteDataReader reader) { this.reader = reader; }

        public override object this[int ordinal] => reader[ordinal];
        public override object this[string name] => reader[name];
        public override int Depth => reader.Depth;
        public override int FieldCount => reader.FieldCount;
        public override bool HasRows => reader.HasRows;
        public override bool IsClosed => reader.IsClosed;
        public override int RecordsAffected => reader.RecordsAffected;
        public override bool GetBoolean(int ordinal) => reader.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => reader.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => reader.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => reader.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => reader.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => reader.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => reader.GetDouble(ordinal);
        public override Collections.IEnumerator GetEnumerator() => reader.GetEnumerator();
        public override Type GetFieldType(int ordinal) => reader.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => reader.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => reader.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => reader.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => reader.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => reader.GetInt64(ordinal);
        public override string GetName(int ordinal) => reader.GetName(ordinal);
        public override int GetOrdinal(string name) => reader.GetOrdinal(name);
        public override string GetString(int ordinal) => reader.GetString(ordinal);
        public override object GetValue(int ordinal) => reader.GetValue(ordinal);
        public override int GetValues(object[] values) => reader.GetValues(values);
        public override bool IsDBNull(int ordinal) => reader.IsDBNull(ordinal);
        public override bool NextResult() => reader.NextResult();
        public override bool Read() => reader.Read();
        public override void Close() => reader.Close();
        protected override void Dispose(bool disposing) { if (disposing) reader.Dispose(); base.Dispose(disposing); }
    }
}
