/*
 * Opens SQLite connections on a separate thread while the caller polls a flag for up to five
 * seconds, and retries commands that fail with an SQLite error. Open stores the connection in a
 * field that the opening thread reads and sets the flag the polling loop checks. The lock in Open
 * keeps two opens from overwriting each other's connection and flag. Dispose closes only the
 * connection most recently passed to Open.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Threading;

namespace ChuckCore.Perform.Sqlite
{
    /// <summary>
    /// deals with the threading problems of sqlite3 dotnet library 
    /// increases stability
    /// </summary>
    public class SqLiteHelper : IDisposable
    {
        #region sqlite vars
        
        public const int CONNECTION_DEFAULT_TIMEOUT = 4000;

        //sqlite connection helper fields
        private readonly object _synclock = new object();
        private bool _connectionOpened;
        /// <summary>
        /// The connection most recently passed to Open, read by the opening thread and closed by
        /// Dispose.
        /// </summary>
        private SQLiteConnection _connection;

        public SQLiteConnection Open(SQLiteConnection con)
        {
            lock (_synclock)
            {
                _connection = con;
                con.DefaultTimeout = CONNECTION_DEFAULT_TIMEOUT;

                _connectionOpened = false;
                // The thread is not stopped if the wait runs out, so it may still finish opening
                // the connection after the timeout has been thrown.
                new Thread(OpenConnectionThread).Start();

                //this is for 5 secs after which we terminate
                for (int i = 0; i < 50; i++)
                {
                    Thread.Sleep(100);
                    if (_connectionOpened) break;
                }

                // Errors inside the opening thread are only logged, so a failed open also reaches
                // the caller as this timeout, after about five seconds.
                if (!_connectionOpened)
                {
                    string error = "SQLite timeout error: Opening Connection.\r\nconnection: " + _connection + "\r\n";
                    if (_connection != null) { error += "data source: " + _connection.DataSource + "\r\n"; }
                    throw new TimeoutException(error);
                }
            }

            return con;
        }

        public void ExecuteNonQuery(SQLiteCommand command)
        {
            // Up to five attempts 300 ms apart; a non-Busy error or the fifth failure is logged and
            // stops retrying without throwing.
            for(int e = 0; e < 5; e++)
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException err)
                {
                    if (e > 3 || err.ErrorCode != SQLiteErrorCode.Busy)
                    {
                        ActionPerformer.Log.LogException("Error executing sqlite command", err);
                        break;
                    }

                    Thread.Sleep(300);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Unlike ExecuteNonQuery, every SQLiteException is retried, and the pause comes before the
        /// attempt check. Five failures sleep 5 × 300 = 1500 ms, log the last error and return
        /// null.
        /// </summary>
        public SQLiteDataReader ExecuteReader(SQLiteCommand command)
        {
            SQLiteDataReader reader = null;
            for (int e = 0; e < 5; e++)
            {
                try
                {
                    reader = command.ExecuteReader();
                }
                catch (SQLiteException err)
                {
                    Thread.Sleep(300);
                    if (e > 3)
                    {
                        ActionPerformer.Log.LogException("Error executing sqlite command", err);
                        break;
                    }
                    continue;
                }
                break;
            }
            return reader;
        }

        // Separate method for opening connection
        private void OpenConnectionThread()
        {
            try
            {
                if (_connection == null)
                {
                    ActionPerformer.Log.LogException(
                        new Exception("OpenConnectionThread() : staticConnection == null"));
                    return;
                }

                _connection.Open();
                _connectionOpened = true;
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogException(e);
            }
        }

        /// <summary>
        /// Close errors are swallowed, so disposing never throws.
        /// </summary>
        public void Dispose()
        {
            if (_connection == null)
            {
                return;
            }
            try
            {
                _connection.Close();
            }
            catch { }
        }

        public SQLiteConnection OpenConnectionToFile(FileInfo sqliteFile)
        {
            // Builds the connection string from the full path; Open sets the same timeout again
            // and throws TimeoutException if the file cannot be opened within about five seconds.
            var connection = new SQLiteConnection("Data Source=" + sqliteFile.FullName) { DefaultTimeout = CONNECTION_DEFAULT_TIMEOUT };
            Open(connection);
            return connection;
        }

        #endregion
    }
}
