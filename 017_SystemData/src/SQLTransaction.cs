/*
 * Scopes a database transaction on a wrapper's connection. The factory methods begin it at once,
 * SetCmd enlists commands in it, and Dispose rolls it back if neither Commit nor Rollback ran
 * first.
 */
using System;
using System.Data;


namespace System.Data
{
    public class SqlTransaction : IDisposable
    {
        private IDbTransaction m_trans;
        private SqlWrapper m_sql;
        /// <summary>
        /// Cleared by Commit or Rollback so that Dispose does not end the transaction a second
        /// time.
        /// </summary>
        private bool m_open;

        public static SqlTransaction Create(SqlWrapper l_sql, IsolationLevel l_lvl)
        {
            return new SqlTransaction(l_sql, l_lvl);
        }
        public static SqlTransaction Create(SqlWrapper l_sql)
        {
            return new SqlTransaction(l_sql);
        }

        private SqlTransaction(SqlWrapper l_sql)
        {
            m_sql = l_sql;
            m_trans = m_sql.Connection().BeginTransaction();
            m_open = true;
        }
        private SqlTransaction(SqlWrapper l_sql, IsolationLevel l_lvl)
        {
            m_sql = l_sql;
            m_trans = m_sql.Connection().BeginTransaction(l_lvl);
            m_open = true;
        }
        public bool IsOpen()
        {
            return m_open;
        }
        public void Commit()
        {
            m_open = false;
            m_trans.Commit();
        }
        public void Rollback()
        {
            m_open = false;
            m_trans.Rollback();
        }
        /// <summary>
        /// A command runs under this transaction only after it is bound here; SqlWrapper does this
        /// for each command while the transaction is open.
        /// </summary>
        public void SetCmd(IDbCommand l_cmd)
        {
            l_cmd.Transaction = m_trans;
        }
        public void Dispose()
        {
            if (IsOpen())
                Rollback();
        }
    };
}
