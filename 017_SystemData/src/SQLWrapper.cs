/*
 * Runs commands on one shared connection and binds each one to the most recently begun transaction
 * while that transaction is still open. The query methods pass each row to a callback the caller
 * supplies, can call a fallback when no row comes back, and then dispose the command. The
 * non-query and scalar variants do the same binding and disposal. The static helpers are
 * ready-made callbacks that read column 0 of the current row.
 */
using System.Collections.Generic;
using System.Data;


namespace System.Data
{
    public class SqlWrapper
    {
        private IDbConnection m_conn;
        /// <summary>
        /// Only the latest transaction is kept: beginning another replaces it, and once it is
        /// committed or rolled back, later commands run without one.
        /// </summary>
        private SqlTransaction m_trans;


        public SqlWrapper(IDbConnection l_conn)
        {
            m_conn = l_conn;
        }
        public void Open() { m_conn.Open(); }
        public IDbConnection Connection() { return m_conn; }
        public void Close() { m_conn.Close(); }

        // Transactions
        public SqlTransaction BeginTransaction()
        {
            m_trans = SqlTransaction.Create(this);
            return m_trans;
        }
        public SqlTransaction BeginTransaction(IsolationLevel l_lvl)
        {
            m_trans = SqlTransaction.Create(this, l_lvl);
            return m_trans;
        }

        /// <summary>
        /// Every Exec variant calls this first, so each command targets this wrapper's connection.
        /// </summary>
        private void setConnection(IDbCommand l_cmd)
        {
            l_cmd.Connection = m_conn;
            if (m_trans != null)
                if (m_trans.IsOpen() == true)
                    m_trans.SetCmd(l_cmd);
        }
 
        /// <summary>
        /// Collects one element per row from the callback, each cast to MyType. For example, three
        /// rows give a three-element array; zero rows give a single fallback element if l_noResult
        /// is set, and an empty array otherwise.
        /// </summary>
        public MyType[] Exec<MyType>(IDbCommand l_cmd, d_callback l_callback, d_noResult l_noResult)
        {
            setConnection(l_cmd);

            List<MyType> l_list = new List<MyType>();

            using (SqlReader l_reader = new SqlReader(l_cmd.ExecuteReader()))
            {
                // The first Read decides between the row loop and the no-result branch, so the
                // loop is a do-while to avoid skipping the row already read.
                if (l_reader.Reader.Read())
                { 
                    do
                    {
                        MyType l_obget = (MyType) l_callback(l_reader.Reader);
                        l_list.Add(l_obget);
                    }
                    while (l_reader.Reader.Read());
                    l_reader.Reader.Close();
                }
                else
                {
                    if (l_noResult != null)
                    {
                        // The reader is closed before the fallback runs, so no reader is left open
                        // on the connection while it executes.
                        l_reader.Reader.Close();
                        l_list.Add((MyType) l_noResult());
                    }
                    else
                        l_reader.Reader.Close();
                }
                
            }
            l_cmd.Dispose();

            return l_list.ToArray();
        }


        public MyType[] Exec<MyType>(IDbCommand l_cmd, d_callback l_callback)
        {
            return Exec<MyType>(l_cmd, l_callback, null);
        }

        /// <summary>
        /// Walks the rows the same way as the generic version, but the callback results and the
        /// fallback's return value are discarded.
        /// </summary>
        public void Exec(IDbCommand l_cmd, d_callback l_callback, d_noResult l_noResult)
        {
            setConnection(l_cmd);

            using (SqlReader l_reader = new SqlReader(l_cmd.ExecuteReader()))
            {
                if (l_reader.Reader.Read())
                {
                    do
                    {
                        l_callback(l_reader.Reader);
                    }
                    while (l_reader.Reader.Read());
                    l_reader.Reader.Close();
                }
                else
                {
                    if (l_noResult != null)
                    {
                        l_reader.Reader.Close();
                        l_noResult();
                    }
                    else
                        l_reader.Reader.Close();
                }

            }
            l_cmd.Dispose();
        }



        public void Exec(IDbCommand l_cmd, d_callback l_callback)
        {
            // Delegates to the collecting overload with no fallback, then drops the resulting
            // array.
            Exec<object>(l_cmd, l_callback);
        }
        public void Exec(IDbCommand l_cmd)
        {
            setConnection(l_cmd);
            l_cmd.ExecuteNonQuery();
            l_cmd.Dispose();
        }
        public MyType Exec<MyType>(IDbCommand l_cmd)
        {
            setConnection(l_cmd);
            object o = l_cmd.ExecuteScalar();
            // For a value type this is an unboxing cast, so the scalar's runtime type must match
            // MyType exactly; for example, a boxed long cannot be read as int.
            MyType l_type = (MyType) o; 
            l_cmd.Dispose();
            return l_type;
        }

        // Casts
        public delegate object d_callback(IDataReader l_reader);
        public delegate object d_noResult();

        /// <summary>
        /// Each helper reads only column 0 and boxes it, which fits the d_callback signature for
        /// single-column queries.
        /// </summary>
        public static object GetInt32(IDataReader l_reader) { return l_reader.GetInt32(0); }
        public static object GetBoolean(IDataReader l_reader) { return l_reader.GetBoolean(0); }
        public static object GetInt16(IDataReader l_reader) { return l_reader.GetInt16(0); }
        public static object GetByte(IDataReader l_reader) { return l_reader.GetByte(0); }
        public static object GetChar(IDataReader l_reader) { return l_reader.GetChar(0); }
        public static object GetDateTime(IDataReader l_reader) { return l_reader.GetDateTime(0); }
        public static object GetDecimal(IDataReader l_reader) { return l_reader.GetDecimal(0); }
        public static object GetDouble(IDataReader l_reader) { return l_reader.GetDouble(0); }
        public static object GetFloat(IDataReader l_reader) { return l_reader.GetFloat(0); }
        public static object GetInt64(IDataReader l_reader) { return l_reader.GetInt64(0); }
        public static object GetString(IDataReader l_reader) { return l_reader.GetString(0); }
    };


}
