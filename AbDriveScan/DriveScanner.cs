using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using AbDriveScan.EventArgs;
using NorneZa;

namespace AbDriveScan
{
    /// <summary>
    /// Index of every directory and file of whole drives, kept in an SQLite database (in memory, or in
    /// a file under the local application data folder that a later instance can connect to), so that
    /// wildcard searches over many folders need no walk of the disk. Paths are Windows paths of the
    /// form "C:\dir\name"; "*" and "%" are wildcards, and matching ignores case.
    /// </summary>
    public class DriveScanner
    {
        private const int REPORT_EVERY = 1000;
        private readonly ErrorHandler _logger;
        private readonly bool _useRamDatabase;
        private readonly string _databasePath;
        private readonly object _syncLock = new object();
        private SQLiteConnection _connection;
        private volatile bool _abort;

        public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;

        public DriveScanner(ErrorHandler logger, string applicationName, bool useRamDatabase)
        {
            _logger = logger;
            _useRamDatabase = useRamDatabase;
            _databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                applicationName ?? "AbDriveScan", "DriveIndex.sqlite");
        }

        /// <summary>
        /// Replaces the index with the directories and files of the given drives ("C", "D"), walked
        /// from their roots without following reparse points; folders that can't be read are logged
        /// and skipped. Abort ends the walk and keeps what was read.
        /// </summary>
        public void CreateIndex(string[] drives, ErrorHandler log)
        {
            _abort = false;
            lock (_syncLock)
            {
                Open();
                Execute("DELETE FROM entries");
                long count = 0;
                using (var transaction = _connection.BeginTransaction())
                using (var insert = Command("INSERT INTO entries (path, parent, name, type) VALUES (@path, @parent, @name, @type)"))
                {
                    insert.Transaction = transaction;
                    foreach (string drive in drives)
                    {
                        var pending = new Stack<string>();
                        pending.Push(drive + ":\\");
                        while (pending.Count > 0 && !_abort)
                        {
                            string directory = pending.Pop();
                            try
                            {
                                foreach (FileSystemInfo entry in new DirectoryInfo(directory).EnumerateFileSystemInfos())
                                {
                                    bool isDirectory = entry is DirectoryInfo;
                                    if (isDirectory && (entry.Attributes & FileAttributes.ReparsePoint) == 0)
                                        pending.Push(entry.FullName);
                                    insert.Parameters.Clear();
                                    insert.Parameters.AddWithValue("@path", entry.FullName);
                                    insert.Parameters.AddWithValue("@parent", directory.TrimEnd('\\'));
                                    insert.Parameters.AddWithValue("@name", entry.Name);
                                    insert.Parameters.AddWithValue("@type", (int)(isDirectory ? EntryType.Directory : EntryType.File));
                                    insert.ExecuteNonQuery();
                                    if (++count % REPORT_EVERY == 0)
                                        InvokeNumberOfFilesScannedChanged(count);
                                }
                            }
                            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
                            {
                                if (log != null) log.LogInfo("Can't read directory " + directory, e);
                            }
                        }
                    }
                    transaction.Commit();
                }
                InvokeNumberOfFilesScannedChanged(count);
            }
        }

        /// <summary>Opens the index an earlier run left; false when there is none.</summary>
        public bool ConnectToExistingDatabase()
        {
            lock (_syncLock)
            {
                if (_connection != null)
                    return true;
                if (_useRamDatabase || !File.Exists(_databasePath))
                    return false;
                Open();
                return true;
            }
        }

        public List<Info> GetDirectories()
        {
            return Query("SELECT path, type FROM entries WHERE type = @type", null, null, EntryType.Directory);
        }

        public List<Info> GetDirectories(string pathPattern)
        {
            return Query("SELECT path, type FROM entries WHERE type = @type AND path LIKE @path ESCAPE '!'", pathPattern, null, EntryType.Directory);
        }

        /// <summary>
        /// Paths of the files matching fileNamePattern in the directories matching directoryPattern,
        /// or also below them when recursive.
        /// </summary>
        public List<string> GetFilesPaths(string fileNamePattern, string directoryPattern, bool recursive)
        {
            var paths = new List<string>();
            string sql = "SELECT path, type FROM entries WHERE type = @type AND name LIKE @name ESCAPE '!' AND (parent LIKE @path ESCAPE '!'"
                         + (recursive ? " OR parent LIKE @path || '\\%' ESCAPE '!')" : ")");
            foreach (Info info in Query(sql, directoryPattern.TrimEnd('\\'), fileNamePattern, EntryType.File))
                paths.Add(info.Path);
            return paths;
        }

        /// <summary>Empties the index and closes it.</summary>
        public void DiscardResults()
        {
            lock (_syncLock)
            {
                if (_connection == null)
                    return;
                Execute("DELETE FROM entries");
                _connection.Close();
                _connection = null;
            }
        }

        public void Abort()
        {
            _abort = true;
        }

        private List<Info> Query(string sql, string pathPattern, string namePattern, EntryType type)
        {
            var result = new List<Info>();
            lock (_syncLock)
            {
                if (_connection == null)
                    return result;
                using (var command = Command(sql))
                {
                    command.Parameters.AddWithValue("@type", (int)type);
                    if (pathPattern != null)
                        command.Parameters.AddWithValue("@path", ToLikePattern(pathPattern));
                    if (namePattern != null)
                        command.Parameters.AddWithValue("@name", ToLikePattern(namePattern));
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            result.Add(new Info { Path = reader.GetString(0), EntryType = (EntryType)reader.GetInt32(1) });
                    }
                }
            }
            return result;
        }

        /// <summary>"*" and "%" match any run of characters; "_" and "!" stand for themselves.</summary>
        private static string ToLikePattern(string wildcard)
        {
            var like = new StringBuilder();
            foreach (char c in wildcard)
            {
                if (c == '*' || c == '%')
                    like.Append('%');
                else if (c == '_' || c == '!')
                    like.Append('!').Append(c);
                else
                    like.Append(c);
            }
            return like.ToString();
        }

        private void Open()
        {
            if (_connection != null)
                return;
            string source = _useRamDatabase ? ":memory:" : _databasePath;
            if (!_useRamDatabase)
                Directory.CreateDirectory(Path.GetDirectoryName(_databasePath));
            _connection = new SQLiteConnection("Data Source=" + source);
            _connection.Open();
            Execute("CREATE TABLE IF NOT EXISTS entries (path TEXT, parent TEXT, name TEXT, type INTEGER)");
            Execute("CREATE INDEX IF NOT EXISTS entries_parent ON entries (parent)");
        }

        private SQLiteCommand Command(string sql)
        {
            return new SQLiteCommand(sql) { Connection = _connection };
        }

        private void Execute(string sql)
        {
            using (var command = Command(sql))
                command.ExecuteNonQuery();
        }

        private void InvokeNumberOfFilesScannedChanged(long count)
        {
            var handler = NumberOfFilesScannedChanged;
            if (handler != null)
                handler(new CreatingDatabaseEventArgs(count));
        }
    }
}
