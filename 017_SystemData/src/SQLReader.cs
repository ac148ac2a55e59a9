/*
 * Wraps a data reader so a using block closes it if it is still open and then disposes it, however
 * the block exits.
 */
using System;
using System.Data;


namespace System.Data
{
    class SqlReader : IDisposable
    {
        private IDataReader m_reader;
        public SqlReader(IDataReader l_reader)
        {
            m_reader = l_reader;
        }
        public IDataReader Reader { get { return m_reader; } }
        public void Dispose()
        {
            if (!m_reader.IsClosed)
                m_reader.Close();
            m_reader.Dispose();
        }
    };
}
