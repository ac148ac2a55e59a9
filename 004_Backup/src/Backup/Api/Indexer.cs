/*
 * Keeps the SQLite index of a backup archive. The index records which files were stored, in which
 * backup part, at what byte ranges, and which were later marked deleted. A backup file starts with
 * a password flag byte, then an 8-byte index offset, and the index database itself runs from that
 * offset to the end of the file; ExtractIndex copies it out, and Repair appends a mended copy and
 * rewrites the offset. Callers get an Indexer from CreateNewIndex or OpenIndex, both of which open
 * the database through InternalOpenIndex, then add files and parts, flush with
 * CommitAndBeginTransaction and finish with Dispose. Writes share one connection and one open
 * transaction guarded by a lock, while the query methods build file lists by filtering on part ids
 * and deletion records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text;
using System.Reflection;
using System.Data.SQLite;
using System.Data;
using ZetaLongPaths;
using System.Timers;
using System.IO;
using System.Data.Common;



namespace Backup.Api
{
    /// <summary>
    /// Instances come only from the static factories, because the constructor is private. Each
    /// holds one open connection and one transaction that stays open until Dispose, so nothing
    /// written is durable until CommitAndBeginTransaction or Dispose commits it.
    /// </summary>
    public class Indexer : IDisposable
    {
        /// <summary>
        /// Shared by all instances. When a connection fails to open, it is called with the readable
        /// backup name, the number of earlier attempts and the exception, and returns the next
        /// password to try; setting the out flag ends the retry loop. With no handler attached, an
        /// open failure throws BadBackupPasswordException.
        /// </summary>
        public static PasswordRequestEventHandler PasswordRequest;

        /// <summary>
        /// Serialises use of wrapper and transaction across threads; the write methods, the
        /// AddFileParts worker and the commit paths all take it.
        /// </summary>
        private object syncObj = new object();
        private string location;
        private SqlWrapper wrapper;
        /// <summary>
        /// Begun in InternalOpenIndex and replaced after every commit, so one transaction is
        /// pending for as long as the instance is open.
        /// </summary>
        private SqlTransaction transaction;
        /// <summary>
        /// Id of the backupparts row created when the index was opened for writing; new files, file
        /// parts and deletion records are stamped with it.
        /// </summary>
        private long currentPart;
        private bool readonlys;
        private string password;

        private Indexer() { }

        public string Location { get => location; set => location = value; }
        public bool ReadOnly { get => readonlys; }
        public string Password { get => password; }
        public bool IsProtected => !string.IsNullOrEmpty(password);

        /// <summary>По сути это Flush()</summary>
        public void CommitAndBeginTransaction()
        {
            lock (syncObj)
            {
                // Does nothing when no transaction is open.
                if (transaction != null)
                {
                    // The thread priority is raised only around the commit and restored
                    // afterwards. Holding syncObj keeps any other write from landing between the
                    // commit and the new BeginTransaction.
                    var thr = Thread.CurrentThread.Priority;
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                    transaction.Commit();
                    transaction = wrapper.BeginTransaction();
                    Thread.CurrentThread.Priority = thr;
                }
            }
        }

        #region Добавление и удаление файлов
        /// <summary>
        /// Очищает список недобавленных файлов (временный список)
        /// </summary>
        public void ClearTempFiles()
        {
            // Removes every row of tempfiles inside the current transaction.
            lock (syncObj) wrapper.Exec(new SQLiteCommand("DELETE FROM `tempfiles`"));
        }

        /// <summary>
        /// Добавление временного файла
        /// </summary>
        public void AddTempFile(string path, string filename, DateTime filetime)
        {
            // Rows go to tempfiles, separate from fileinfo, and carry no part id; ClearTempFiles
            // empties them again.
            SQLiteCommand cmd = new SQLiteCommand("INSERT INTO `tempfiles` (`lastwritetimeutc`,`name`,`path`) VALUES (@filetime,@filename,@path)");
            cmd.Parameters.Add("path", DbType.String).Value = path;
            cmd.Parameters.Add("filename", DbType.String).Value = filename;
            cmd.Parameters.Add("filetime", DbType.DateTime).Value = filetime;

            // Parameters are filled outside the lock; only the execution on the shared connection
            // is serialised.
            lock (syncObj) wrapper.Exec(cmd);
        }

        #endregion


        /// <summary> Извлекает индекс из бекапа. Или берет индекс рядом со старым бекапом, если архив битый </summary>
        /// <param name="backupFile">Файл бекапа</param>
        /// <param name="indexFile">Файл, куда сохранить индекс</param>
        public static void ExtractIndex(string backupFile, string indexFile)
        {
            using (FileStream fs = File.OpenRead(backupFile))
            {
                byte[] buff = new byte[8];
                // Byte 0 holds the flag read by HasPassword, so the index offset is the Int64 in
                // bytes 1 to 8, decoded in the machine's byte order by BitConverter.
                fs.Position = 1;

                fs.Read(buff, 0, 8);
                long indexPosition = BitConverter.ToInt64(buff, 0);
                // An offset of zero means no index was written into the archive, so the sidecar
                // "<backup>.db" next to it is used instead. Without a sidecar the backup cannot be
                // read, and an exception is thrown.
                if (indexPosition == 0)
                {
                    //бекап битый 0_о проверим сид от архива
                    string seedBackupFile = string.Format("{0}.db", backupFile);
                    if (!File.Exists(seedBackupFile)) { throw new BackupBrokenAndIndexNotFoundException(backupFile); }
                    // The comparison ignores case, so when the caller asked for the sidecar path
                    // itself, the file is left in place rather than copied onto itself.
                    if (seedBackupFile.ToLower() != indexFile.ToLower()) { File.Copy(seedBackupFile, indexFile, true); }
                }
                else
                {
                    // Everything from the offset to the end of the file is the index. It is copied
                    // in 1 KB chunks until Read returns 0, and File.Create truncates any existing
                    // target first.
                    fs.Position = indexPosition;
                    buff = new byte[1024];
                    int ind = fs.Read(buff, 0, buff.Length);
                    using (FileStream indexStream = File.Create(indexFile))
                        while (ind > 0)
                        {
                            indexStream.Write(buff, 0, ind);
                            ind = fs.Read(buff, 0, buff.Length);
                        }
                }
            }
        }

        public static bool HasPassword(string backupfile)
        {
            using (var fs = File.OpenRead(backupfile))
            {
                // Any non-zero first byte counts as password-protected.
                return fs.ReadByte() != 0;
            }
        }

        public static bool IsBrokenBackup(string filename)
        {
            bool res = false;
            // Returns true only when both the backup and its "<backup>.db" sidecar exist and the
            // backup can be opened for writing. If that open fails for any reason, such as another
            // process holding the file, the result is false.
            if (File.Exists(filename) && File.Exists($"{filename}.db"))
                try
                {

                    File.OpenWrite(filename).Close();
                    res = true;
                }
                catch { }
            return res;
        }

        internal static Indexer OpenIndex(string backupFile, bool tempIndex, string password)
        {
            // A temporary index is extracted to a fresh temp file and the Indexer is marked
            // read-only. Otherwise the index is extracted to the "<backup>.db" sidecar so that a
            // new part can be written to it.
            string tempIndexFile = tempIndex ? Path.GetTempFileName() : $"{backupFile}.db";
            ExtractIndex(backupFile, tempIndexFile);

            Indexer ins = InternalOpenIndex(tempIndexFile, backupFile, password);
            if (!tempIndex)
            {
                // Before the sidecar is altered, a ".tdb" copy of the index as extracted is kept,
                // replacing any earlier copy.
                File.Delete($"{backupFile}.tdb");
                File.Copy($"{backupFile}.db", $"{backupFile}.tdb");

                // Runs the SQL script embedded in the assembly under that resource name against
                // the opened index before the new part is added.
                using (StreamReader strr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Backup.Api.Indexer.sql")))
                    ins.wrapper.Exec(new SQLiteCommand(strr.ReadToEnd()));
                // Each writing session gets a new backupparts row dated in UTC. last_insert_rowid
                // returns its id, which becomes currentPart, and the commit that follows makes the
                // row durable before any file is added.
                using (var cmd = new SQLiteCommand("INSERT INTO `backupparts` (`date`,`filescount`,`deletecount`) VALUES(@date,0,0);SELECT last_insert_rowid()"))
                {
                    cmd.Parameters.Add("@date", DbType.DateTime).Value = DateTime.Now.ToUniversalTime();
                    ins.currentPart = ins.wrapper.Exec<long>(cmd);
                }
                ins.CommitAndBeginTransaction();
            }
            // Read-only exactly when the index was extracted to a temp file.
            ins.readonlys = tempIndex;
            return ins;
        }
        static bool untilOffset(SqlWrapper wrapper)
        {
            // Returns true when the fileCount value in info differs from the count in ftsoffset; a
            // NULL count is read as 0. Example: fileCount 100 and count 100 give false.
            long pcnt = wrapper.Exec<long>(new SQLiteCommand("SELECT `value` FROM `info` WHERE `name` = \"fileCount\""));
            long offset = wrapper.Exec<long>(new SQLiteCommand("SELECT `count` FROM `ftsoffset`"), (e) => e.IsDBNull(0) ? (long)0 : e.GetInt64(0))[0];

            return !(pcnt == offset);
        }

        static bool untilOffsets(SqlWrapper wrapper, out long offset, out long pcnt)
        {
            // Makes the same comparison as untilOffset but also hands out both numbers. Here
            // offset receives the info fileCount value and pcnt the ftsoffset count, and Repair's
            // progress arithmetic relies on that assignment.
            offset = wrapper.Exec<long>(new SQLiteCommand("SELECT `value` FROM `info` WHERE `name` = \"fileCount\""));
            pcnt = wrapper.Exec<long>(new SQLiteCommand("SELECT `count` FROM `ftsoffset`"), (e) => e.IsDBNull(0) ? (long)0 : e.GetInt64(0))[0];

            return !(offset == pcnt);
        }

        /// <summary>
        /// Works on the sidecar index in place. It opens the index, deletes fileinfo_offset rows
        /// that fail the checks below until both counters agree, then appends the database to the
        /// backup and points bytes 1 to 8 at it. The backup stream stays open throughout, so the
        /// same handle does the final write.
        /// </summary>
        public static void Repair(string backupFile, RepairStatus statusDelegate = null)
        {
            using (Stream fsx = File.Open(backupFile, FileMode.Open, FileAccess.ReadWrite)/* просто ставлю ссылку на файл, чтоб он всегда был открыт*/)
            {
                object transactionSync = new object();
                long currentOffset;
                long pcnt;

                string tempFile = $"{backupFile}.db";
                // Starts empty, so the first attempt opens without a password; each failed attempt
                // asks PasswordRequest for a new one.
                string password = null;
                bool cancelEnter = false;

                SqlWrapper wrapper;

                int passwordInputCount = 0;
                //Открываем индекс и пытаемся извлечь пароль
                do
                {
                    try
                    {
                        // Unlike InternalOpenIndex, this connection string passes no synchronous
                        // setting.
                        wrapper = string.IsNullOrEmpty(password) ?
                            new SqlWrapper(new SQLiteConnection($"data source={tempFile};page size=4096")) :
                            new SqlWrapper(new SQLiteConnection($"data source={tempFile};page size=4096;password={password}"));
                        wrapper.Open();
                    }
                    catch (System.BadImageFormatException)
                    {
                        // Индекс битый. Значит и весь бекап похерили.
                        wrapper = null;
                        // A BadImageFormatException is taken as a damaged index: the ".bak" copy
                        // replaces it and the loop tries again. With no ".bak" file, the backup is
                        // reported as broken.
                        if (!File.Exists($"{tempFile}.bak")) { throw new BackupBrokenAndIndexNotFoundException(backupFile); }
                        File.Delete(tempFile);
                        File.Move($"{tempFile}.bak", tempFile);
                    }
                    catch (Exception exc)
                    {
                        // Файл битый или зашифрованный архив
                        if (PasswordRequest == null)
                        {
                            throw new BadBackupPasswordException(backupFile, exc);
                        }
                        else
                        {
                            // wrapper is reset to null so the loop retries with the returned
                            // password, unless the handler set cancelEnter.
                            password = PasswordRequest(null, backupFile, out cancelEnter, passwordInputCount, exc);
                            ++passwordInputCount;
                            wrapper = null;
                        }
                    }
                } while ((wrapper == null) && (!cancelEnter));

                // wrapper is null here only when the password prompt was cancelled, and the backup
                // is then left untouched.
                if (wrapper == null)
                { //ctrl-c в окне ввода пароля 
                    return;
                }

                // Work is needed only when the info fileCount and the ftsoffset count differ.
                // Afterwards currentOffset holds the former and pcnt the latter.
                if (untilOffsets(wrapper, out currentOffset, out pcnt))
                {
                    var transaction = wrapper.BeginTransaction();
                    bool statusWorking = true;
                    // The progress base is the gap between the two counters at the start. Example:
                    // count 120 and fileCount 100 give total 20; when a later recount leaves a gap
                    // of 5, the status thread reports 15 of 20.
                    long total = pcnt - currentOffset;
                    AutoResetEvent statusFinished = new AutoResetEvent(false);
                    // The reporter runs on a pool thread at lowest priority, sleeps a second
                    // before each report and reads the counters under transactionSync, so it
                    // reports at least once. It stops after statusWorking turns false, then
                    // signals statusFinished.
                    ThreadPool.QueueUserWorkItem((e) =>
                    {
                        Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                        do
                        {
                            Thread.Sleep(1000);
                            lock (transactionSync)
                            {
                                long cnt = total - (pcnt - currentOffset);
                                if (statusDelegate != null)
                                {
                                    statusDelegate.Invoke(cnt, total);
                                }
                            }
                        } while (statusWorking);
                        statusFinished.Set();
                    });
                    // First pass: every fileinfo_offset row with no ftsdocid, or an ftsdocid of 0,
                    // is removed from fileids and fileinfo.
                    var ids = wrapper.Exec<long>(new SQLiteCommand("SELECT `id` FROM `fileinfo_offset` WHERE `ftsdocid` IS NULL OR `ftsdocid` = 0;"), (e) => e.GetInt64(0));
                    foreach (var id in ids)
                        InternalDeleteFile(wrapper, id);

                    // The second pass runs only if the first pass did not bring the counters
                    // together.
                    if (untilOffset(wrapper))
                    {
                        KeyValuePair<long, long>[] files = wrapper.Exec<KeyValuePair<long, long>>(new SQLiteCommand("SELECT `id`,`ftsdocid` FROM `fileinfo_offset` WHERE `ftsdocid` != -1;"), (e) =>
                        {
                            return new KeyValuePair<long, long>(e.GetInt64(e.GetOrdinal("id")), e.IsDBNull(e.GetOrdinal("ftsdocid")) ? -1 : e.GetInt64(e.GetOrdinal("ftsdocid")));
                        });
                        int commitCounter = 100;
                        foreach (var kvp in files)
                        {
                            // A row is treated as inconsistent when the docid found for its id
                            // differs from its stored ftsdocid. Such a file is deleted, and the
                            // counters are re-read under transactionSync so the reporter sees the
                            // new values.
                            SQLiteCommand scmd = new SQLiteCommand("SELECT `docid` FROM `fileinfo_offset` WHERE `docid` = @docid;");
                            scmd.Parameters.Add("@docid", DbType.Int64).Value = kvp.Key;

                            if (wrapper.Exec<long>(scmd) != kvp.Value)
                            {

                                InternalDeleteFile(wrapper, kvp.Key);
                                bool res = true;
                                lock (transactionSync)
                                {
                                    res = untilOffsets(wrapper, out currentOffset, out pcnt);
                                }
                                // Stops as soon as the two counters match, leaving the remaining
                                // rows as they are.
                                if (!res)
                                {
                                    break;
                                }
                                // Commits in batches: after every 100 deletions the transaction is
                                // committed and a new one begun, so an interruption loses at most
                                // the current batch.
                                --commitCounter;
                                if (commitCounter <= 0)
                                {
                                    commitCounter = 100;
                                    transaction.Commit();
                                    transaction = wrapper.BeginTransaction();
                                }
                            }

                        }
                    }

                    // The reporter is stopped and awaited before the final commit, so no status
                    // callback runs after it.
                    statusWorking = false;
                    statusFinished.WaitOne();
                    transaction.Commit();
                }
                // The connection is closed and disposed before the database file is read, so the
                // whole database is on disk and no longer held open.
                wrapper.Close();
                wrapper.Connection().Dispose();

                //закидываем наше
                long newIndexAddr;
                using (FileStream fds = File.OpenRead(tempFile))
                {

                    //записываем индекс в конец
                    fsx.Position = fsx.Length;
                    // The new index goes after all existing data, including any index appended
                    // earlier; only its start position is recorded.
                    newIndexAddr = fsx.Position;

                    byte[] buff = new byte[1024];
                    int ind = fds.Read(buff, 0, buff.Length);
                    while (ind > 0)
                    {
                        fsx.Write(buff, 0, ind);
                        ind = fds.Read(buff, 0, buff.Length);
                    }

                    // Bytes 1 to 8 now hold the new offset, so ExtractIndex finds the mended index
                    // from now on.
                    fsx.Position = 1;
                    fsx.Write(BitConverter.GetBytes(newIndexAddr), 0, 8);
                }
                // One retry after three seconds covers a file still held briefly after the
                // connection closed; a second failure propagates. The ".bak" copy is removed next.
                try { File.Delete(tempFile); } catch (IOException) { Thread.Sleep(3000); File.Delete(tempFile); }
                File.Delete($"{tempFile}.bak");
            }
        }

        /// <summary>
        /// Removes the file's rows from fileids and fileinfo outright, unlike DeleteFile, which
        /// only records a deletion. It runs on the given wrapper, inside whatever transaction is
        /// open.
        /// </summary>
        private static void InternalDeleteFile(SqlWrapper wrapper, long id)
        {
            SQLiteCommand cmd = new SQLiteCommand(@"DELETE FROM `fileids` WHERE `id` = @id");
            cmd.Parameters.Add("id", DbType.Int64).Value = id;
            SQLiteCommand cmd2 = new SQLiteCommand(@"DELETE FROM `fileinfo` WHERE `id` = @id");
            cmd2.Parameters.Add("id", DbType.Int64).Value = id;
            wrapper.Exec(cmd);
            wrapper.Exec(cmd2);
        }

        internal static Indexer CreateNewIndex(string file, string password)
        {
            File.Delete($"{file}.db");
            Indexer ins = InternalOpenIndex($"{file}.db", file, password);

            using (StreamReader strr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Backup.Api.Indexer.sql")))
                ins.wrapper.Exec(new SQLiteCommand(strr.ReadToEnd()));
            ins.CommitAndBeginTransaction();
            var cmd = new SQLiteCommand("INSERT INTO `backupparts` (`date`,`filescount`,`deletecount`) VALUES(@date,0,0);SELECT last_insert_rowid()");
            cmd.Parameters.Add("@date", DbType.DateTime).Value = DateTime.Now.ToUniversalTime();
            ins.currentPart = ins.wrapper.Exec<long>(cmd);
            ins.readonlys = false;
            return ins;
        }

        /// <summary>
        /// Opens the database at raw, retrying with passwords from PasswordRequest; readableName
        /// appears only in prompts and exceptions. Cancelling throws CancelOpeningException, and
        /// with no handler the first failure throws.
        /// </summary>
        private static Indexer InternalOpenIndex(string raw, string readableName, string password)
        {
            Indexer ins = new Indexer();
            ins.Location = raw;
            ins.password = password;

            bool cancelEnter = false;
            int passwordInputCount = 0;
            do
            {
                try
                {
                    // Indexes opened here pass synchronous=EXTRA in the connection string.
                    ins.wrapper = string.IsNullOrEmpty(ins.password) ?
                        new SqlWrapper(new SQLiteConnection($"data source={raw};page size=4096;synchronous={"EXTRA"}")) :
                        new SqlWrapper(new SQLiteConnection($"data source={raw};page size=4096;synchronous={"EXTRA"};password={ins.password}"));
                    ins.wrapper.Open();
                }
                catch (Exception e)
                {
                    if (PasswordRequest == null)
                    {
                        throw new BadBackupPasswordException(readableName, e);
                    }
                    else
                    {
                        ins.password = PasswordRequest(null, readableName, out cancelEnter, passwordInputCount, e);
                        ++passwordInputCount;
                        ins.wrapper = null;
                        if (cancelEnter)
                        {
                            throw new CancelOpeningException(readableName);
                        }
                    }
                }
            }
            while (ins.wrapper == null && !cancelEnter);

            // Foreign-key enforcement is switched off for this connection before the long-lived
            // transaction starts.
            ins.wrapper.Exec(new SQLiteCommand("pragma foreign_keys=0"));
            ins.transaction = ins.wrapper.BeginTransaction();

            return ins;
        }

        /// <summary>
        /// Sets partscount on one fileinfo row; an id with no row changes nothing.
        /// </summary>
        public void SetFilePartCount(long fileId, int count)
        {
            SQLiteCommand cmd = new SQLiteCommand("UPDATE `fileinfo` SET `partscount` = @count WHERE `id` = @id");
            try
            {
                cmd.Parameters.Add("count", DbType.Int32).Value = count;
                cmd.Parameters.Add("id", DbType.Int64).Value = fileId;
                lock (syncObj) wrapper.Exec(cmd);

            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Inserts one fileinfo row for the current part and returns its new id.
        /// </summary>
        public long AddFile(BackupFile file, int filePartsCount = 0)
        {
            SQLiteCommand cmd = new SQLiteCommand("INSERT INTO `fileinfo` (`name`, `path`, `lastwritetime`,`length`,`backuppartid`,`partscount`) VALUES (@name, @path, @da, @le, @id, @pcnt);SELECT last_insert_rowid()");
            try
            {
                // ZlpFileInfo splits file.Name into a leaf name and a directory, which are stored
                // in separate columns; FileExtractor later joins them with a backslash.
                ZlpFileInfo finfo = new ZlpFileInfo(file.Name);
                cmd.Parameters.Add("name", DbType.String).Value = finfo.Name;
                cmd.Parameters.Add("path", DbType.String).Value = finfo.DirectoryName;
                cmd.Parameters.Add("da", DbType.DateTime).Value = file.LastWriteTimeUtc;
                cmd.Parameters.Add("le", DbType.Int64).Value = file.Length;
                cmd.Parameters.Add("id", DbType.Int64).Value = currentPart;
                cmd.Parameters.Add("pcnt", DbType.Int32).Value = filePartsCount;
                // The insert and last_insert_rowid run as one command under the lock, so the id
                // returned belongs to this insert even while other threads write.
                lock (syncObj)
                {
                    return wrapper.Exec<long>(cmd);
                }
            }
            finally
            {
                cmd.Dispose();
            }
        }
        public void DeleteFile(ApiFile file)
        {
            DeleteFile(file.Id);
        }

        /// <summary>
        /// The deletion is recorded, not performed: a filedelete row ties the file id to the
        /// current part, so listings for earlier parts still include the file.
        /// </summary>
        public void DeleteFile(long fileId)
        {
            SQLiteCommand cmd = new SQLiteCommand(@"INSERT INTO `filedelete` (`idfile`,`backuppartid`) VALUES (@idfile,@partId)");
            cmd.Parameters.Add("partId", DbType.Int64).Value = currentPart;
            cmd.Parameters.Add("idfile", DbType.Int64).Value = fileId;
            lock (syncObj) wrapper.Exec(cmd);

        }
        /// <summary>
        /// Records each file on its own, and each record takes the lock separately.
        /// </summary>
        public void DeleteFiles(List<ApiFile> files)
        {
            foreach (var f in files)
            {
                DeleteFile(f);
            }
        }

        public void DeleteFiles(List<long> fileIds)
        {
            foreach (var f in fileIds)
            {
                DeleteFile(f);
            }
        }

        /// <summary>
        /// Lists the file ids recorded as deleted in the given part.
        /// </summary>
        public long[] GetDeletedFiles(BackupPart backupPart)
        {
            SQLiteCommand cmd = new SQLiteCommand(@"SELECT `idfile` FROM `filedelete` WHERE `backuppartid` = @partId");
            cmd.Parameters.Add("partId", DbType.Int32).Value = backupPart.Id;
            return wrapper.Exec<long>(cmd, SqlWrapper.GetInt64);
        }

        #region Внутренние методы маппинга результатов
        /// <summary>
        /// Builds an ApiFile linked to this indexer. Path and Name both receive the full
        /// "path\name" string, so name comparisons elsewhere compare whole paths.
        /// </summary>
        private object FileExtractor(System.Data.IDataReader o)
        {
            string fPath = string.Format(@"{0}\{1}", o.GetString(o.GetOrdinal("path")), o.GetString(o.GetOrdinal("name")));

            ApiFile file = new ApiFile();
            file.setIndexer(this);
            file.Id = o.GetInt64(o.GetOrdinal("id"));
            file.Path = fPath;
            file.Name = fPath;
            file.LastWriteTimeUtc = o.GetDateTime(o.GetOrdinal("lastwritetime"));
            file.Length = o.GetInt64(o.GetOrdinal("length"));

            return file;
        }

        /// <summary>
        /// Joins path and name as FileExtractor does, but yields the full path paired with the row
        /// id, for building dictionaries.
        /// </summary>
        private object KeyExtractor(System.Data.IDataReader o)
        {
            //Путь\Имя
            string fPath = string.Format(@"{0}\{1}", o.GetString(o.GetOrdinal("path")), o.GetString(o.GetOrdinal("name")));
            // The key is the full path, so two files never share a key.
            return new KeyValuePair<string, long>(fPath, o.GetInt64(o.GetOrdinal("id")));
        }

        #endregion

        /// <summary>
        /// Returns the byte ranges stored for one file, with the compression mode cast from a small
        /// integer column.
        /// </summary>
        public FilePart[] GetFileParts(long fileId)
        {
            long fileIdx = fileId;
            SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM `fileparts` WHERE fileid = @fileId");
            cmd.Parameters.Add("fileId", DbType.Int64).Value = fileIdx;
            return wrapper.Exec<FilePart>(cmd, (o) =>
            {
                return new FilePart { FileId = fileIdx, StartPosition = o.GetInt64(o.GetOrdinal("startpos")), EndPosition = o.GetInt64(o.GetOrdinal("endpos")), Compression = (CompressionMode)o.GetInt16(o.GetOrdinal("compression")) };
            });
        }

        /// <summary>
        /// The insert runs on a pool thread. The caller waits only until that thread holds syncObj,
        /// then returns while the insert proceeds, so any later call that takes syncObj waits for
        /// the insert to finish.
        /// </summary>
        public void AddFileParts(long id, long start, long end, CompressionMode compression)
        {
            using (AutoResetEvent autoEvent = new AutoResetEvent(false))
            {
                ThreadPool.QueueUserWorkItem((e) =>
                {
                    lock (syncObj)
                    {
                        // Signalled inside the lock but before the insert, which lets the caller
                        // return early; the using block disposes the event only after WaitOne has
                        // returned.
                        autoEvent.Set();
                        SQLiteCommand cmd = new SQLiteCommand("INSERT INTO `fileparts` (`fileid`,`startpos`,`endpos`,`backupparts`,`compression`) VALUES (@fileid,@start,@end,@backupparts,@compression)");
                        cmd.Parameters.Add("fileid", DbType.Int64).Value = id;
                        cmd.Parameters.Add("start", DbType.Int64).Value = start;
                        cmd.Parameters.Add("end", DbType.Int64).Value = end;
                        cmd.Parameters.Add("compression", DbType.Int16).Value = (short)compression;
                        cmd.Parameters.Add("@backupparts", DbType.Int64).Value = currentPart;
                        wrapper.Exec(cmd);
                    }
                });
                autoEvent.WaitOne();
            }
        }

        /// <summary>
        /// Returns files visible in the given part: rows added in that part or earlier and not
        /// deleted in an earlier part, one row per path and name, longest pathLength first.
        /// Example: a file added in part 2 and deleted in part 4 appears for parts 3 and 4 but not
        /// for part 5, because the join needs a deletion part strictly below the one asked for.
        /// </summary>
        public List<ApiFile> GetFiles(BackupPart backupPart)
        {
            SQLiteCommand cmd = new SQLiteCommand(@"SELECT `fileinfo`.* 
                FROM `fileinfo` WHERE `fileinfo`.`id` IN (
	                SELECT `fileinfo`.`id` 
	                FROM `fileinfo` LEFT JOIN `filedelete` ON `filedelete`.`idfile` = `fileinfo`.`id` AND `filedelete`.`backuppartid` < @part
	                WHERE `fileinfo`.`backuppartid` <= @part AND `filedelete`.`id` IS NULL
	                GROUP BY `fileinfo`.`path`,`fileinfo`.`name`) ORDER BY `pathLength` desc");
            cmd.Parameters.Add("part", DbType.Int32).Value = backupPart.Id;

            return new List<ApiFile>(wrapper.Exec<ApiFile>(cmd, FileExtractor));
        }

        /// <summary>
        /// Returns every row with the same directory and leaf name as file.Name, excluding ids
        /// found in filedelete's id column and rows whose backuppartid has no backupparts row.
        /// </summary>
        public List<ApiFile> GetAllVersionsOfAFile(ApiFile file)
        {
            SQLiteCommand cmd = new SQLiteCommand(@"select * from `fileinfo` where `NAME` = @filename and `path` = @path and `ID` not in (select `id` from `filedelete`) and `id` in (select distinct `fileinfo`.`id` from `fileinfo`,`backupparts` where `fileinfo`.`backuppartid` = `backupparts`.`id`)");
            cmd.Parameters.Add("filename", DbType.String).Value = Path.GetFileName(file.Name);
            cmd.Parameters.Add("path", DbType.String).Value = Path.GetDirectoryName(file.Name);

            return new List<ApiFile>(wrapper.Exec<ApiFile>(cmd, FileExtractor));
        }

        /// <summary>
        /// The DISTINCT subquery does not merge versions, so every stored version of a path is
        /// returned unless its id is in filedelete's id column.
        /// </summary>
        public List<ApiFile> GetAllFiles()
        {
            return new List<ApiFile>(wrapper.Exec<ApiFile>(new SQLiteCommand("SELECT * FROM `fileinfo` WHERE `id` in (SELECT DISTINCT `id` FROM `fileinfo` WHERE `id` NOT IN (SELECT `id` FROM `filedelete`))"), FileExtractor));
        }

        /// <summary>
        /// With no part, ids come from the newest part, the one with the highest backupparts id;
        /// with a part, they come from that part only. Either way the result holds fileinfo ids
        /// added in that part that also appear in filedelete's id column.
        /// </summary>
        public List<long> GetDeleteIds(BackupPart endPart = null)
        {
            if (endPart == null)
                return new List<long>(wrapper.Exec<long>(new SQLiteCommand(@"SELECT `fileinfo`.`id` 
                FROM `fileinfo`, `backupparts` 
                WHERE  
                        `fileinfo`.`id` IN (SELECT `id` from `filedelete`) AND 
                        `fileinfo`.`backuppartid` = `backupparts`.`id` AND
                        `backupparts`.`id` IN (SELECT MAX(`id`) FROM `backupparts`)"), (e) => e.GetInt64(0)));
            else
            {
                SQLiteCommand cmd = new SQLiteCommand(@"SELECT `fileinfo`.`id` 
                FROM `fileinfo`, `backupparts` 
                WHERE  
                        `fileinfo`.`id` IN (SELECT `id` from `filedelete`) AND 
                        `fileinfo`.`backuppartid` = `backupparts`.`id` AND
                        `backupparts`.`id` = @part");

                cmd.Parameters.Add("part", DbType.Int64).Value = endPart.Id;
                return new List<long>(wrapper.Exec<long>(cmd, (e) => e.GetInt64(0)));
            }
        }

        /// <summary>
        /// Returns entries stored directly in path, deduplicated by full path ignoring case. Rows
        /// arrive oldest lastwritetime first, and the first one per name is kept, so the earliest
        /// version wins; ids returned by GetDeleteIds are skipped. The array that Exec returns is
        /// discarded, because the mapper fills files as it goes.
        /// </summary>
        public List<ApiFile> GetFilesInPath(string path)
        {
            var deleteList = GetDeleteIds();
            List<ApiFile> files = new List<ApiFile>();
            SQLiteCommand cmd = new SQLiteCommand(@"select * from `fileinfo` where `path` = @path and `ID` not in (select `id` from `filedelete`) and `id` in (select distinct `fileinfo`.`id` from `fileinfo`,`backupparts` where `fileinfo`.`backuppartid` = `backupparts`.`id`) ORDER BY `lastwritetime` ASC");
            cmd.Parameters.Add("path", DbType.String).Value = path;

            wrapper.Exec<ApiFile>(cmd, (o) =>
            {
                var apiFile = (ApiFile)FileExtractor(o);
                // The duplicate check scans the whole list, so the cost grows with the square of
                // the number of entries in the directory.
                if (deleteList.IndexOf(apiFile.Id) == -1 && !files.Where(e => e.Name.ToLower() == apiFile.Name.ToLower()).Any())
                {
                    files.Add(apiFile);
                }
                return apiFile;
            });
            return files;
        }

        /// <summary>
        /// Returns immediate subdirectory names under path. Example: path "C:\a" gives the prefix
        /// "C:\a\" of length 5; a stored path "C:\a\b\c" passes the LIKE test, its 5th character is
        /// the backslash, SUBSTR from 6 gives "b\c", and the split keeps "b". The path "C:\a"
        /// itself does not match.
        /// </summary>
        public List<string> GetDirsInPath(string path)
        {
            string prefix = $@"{path}\";
            SQLiteCommand cmd = new SQLiteCommand(@"SELECT DISTINCT SUBSTR(`path`,(@pathLen+1)) FROM `fileinfo` WHERE `path` LIKE (@path||'%') AND SUBSTR(`path`,@pathLen,1) = '\'");
            cmd.Parameters.Add("path", DbType.String).Value = prefix;
            cmd.Parameters.Add("pathLen", DbType.Int32).Value = prefix.Length;
            List<String> dirs = new List<string>();
            string[] s = wrapper.Exec<String>(cmd, e => e.GetString(0).Split('\\')[0]);
            var lck = new object();
            // Names are deduplicated with a case-sensitive IndexOf, and first-seen order is kept.
            foreach (var ss in s.Where(e => dirs.IndexOf(e) == -1))
            {
                lock (lck)
                {
                    if (dirs.IndexOf(ss) == -1)
                        dirs.Add(ss);
                }
            }
            return dirs;
        }

        /// <summary>
        /// Returns every basepath value stored in info, since an index may hold several.
        /// </summary>
        public string[] GetBasePaths()
        {
            return wrapper.Exec<String>(new SQLiteCommand("SELECT `value` FROM `info` WHERE `name` = \"basepath\""), e => e.GetString(0));
        }
        /// <summary>
        /// Uses the same selection, ordering and deduplication as GetFilesInPath, but over every
        /// directory listed as a basepath in info.
        /// </summary>
        public List<ApiFile> GetBaseFiles()
        {
            var deleteList = GetDeleteIds();
            List<ApiFile> dirs = new List<ApiFile>();
            SQLiteCommand cmd = new SQLiteCommand(@"select * from `fileinfo` where `path` in (select `value` from `info` where `name` = 'basepath') and `ID` not in (select `id` from `filedelete`) and `id` in (select distinct `fileinfo`.`id` from `fileinfo`,`backupparts` where `fileinfo`.`backuppartid` = `backupparts`.`id`) ORDER BY `lastwritetime` ASC");
            wrapper.Exec<ApiFile>(cmd, (o) =>
            {
                var apiFile = (ApiFile)FileExtractor(o);
                if (deleteList.IndexOf(apiFile.Id) == -1 && !dirs.Any(by => by.Name.ToLower() == apiFile.Name.ToLower()))
                {
                    dirs.Add(apiFile);
                }
                return apiFile;
            });
            return dirs;
        }
        /// <summary>
        /// With no part, selects files whose id is absent from filedelete's id column, one row per
        /// path and name. With a part, selects files added up to that part and not deleted in it or
        /// earlier; both order by pathLength descending. Example: a file added in part 2 and
        /// deleted in part 4 is included for part 3 but not for part 4.
        /// </summary>
        private SQLiteCommand GetIncrementalCommand(BackupPart endPart)
        {
            var allFilesCommand = endPart == null ?
                    new SQLiteCommand(@"SELECT `fileinfo`.* FROM `fileinfo` WHERE `id` IN
                    (SELECT `id` FROM `fileinfo` WHERE `id` NOT IN (SELECT `id` FROM `filedelete`)
                    GROUP BY `path`,`name`) ORDER BY `pathLength` desc") :
                    new SQLiteCommand(
                        @"SELECT `fileinfo`.*
                FROM `fileinfo` WHERE `fileinfo`.`id` IN (
	                SELECT `fileinfo`.`id` 
	                FROM `fileinfo` LEFT JOIN `filedelete` ON `filedelete`.`idfile` = `fileinfo`.`id` AND `filedelete`.`backuppartid` <= @part
	                WHERE `fileinfo`.`backuppartid` <= @part AND `filedelete`.`id` IS NULL
	                GROUP BY `fileinfo`.`path`,`fileinfo`.`name`) ORDER BY `pathLength` desc");
            if (endPart != null)
                allFilesCommand.Parameters.Add("part", DbType.Int64).Value = endPart.Id;
            return allFilesCommand;
        }
        /// <summary>
        /// Runs GetIncrementalCommand for the part, then drops ids that GetDeleteIds returns for
        /// the same part, or for the newest part when none is given.
        /// </summary>
        public List<ApiFile> GetIncrementalFiles(BackupPart endPart = null)
        {
            var deleteList = GetDeleteIds(endPart);
            var allFilesCommand = GetIncrementalCommand(endPart);
            var resultList = new List<ApiFile>();
            wrapper.Exec<ApiFile>(allFilesCommand, o =>
            {
                var file = (ApiFile)FileExtractor(o);
                if (deleteList.IndexOf(file.Id) == -1)
                    resultList.Add(file);
                return file;
            });
            return resultList;
        }

        /// <summary>
        /// Maps full path to file id using the unrestricted command and the newest part's deletion
        /// ids.
        /// </summary>
        public Dictionary<string, long> GetIncrementalFilesInDictionary(BackupPart endPart = null)
        {
            var deleteList = GetDeleteIds();
            var allFilesCommand = GetIncrementalCommand(null);

            Dictionary<string, long> res = new Dictionary<string, long>();
            wrapper.Exec(allFilesCommand, o =>
            {
                var file = (KeyValuePair<string, long>)KeyExtractor(o);
                if (deleteList.IndexOf(file.Value) == -1)
                    try
                    {
                        // When a path is already present, Add throws and the exception is
                        // swallowed, so the first id read for that path is kept.
                        res.Add(file.Key, file.Value);
                    }
                    catch { }
                return null;
            });
            return res;
        }

        public DateTime GetFileTime(long id)
        {
            lock (syncObj)
            {
                // Returns the stored date, kept in UTC, of the backup part that holds the file.
                SQLiteCommand cmd = new SQLiteCommand("SELECT `date` FROM `backupparts` WHERE `id` IN (SELECT `backuppartid` FROM `fileinfo` WHERE `id` = @id)");
                cmd.Parameters.Add("id", DbType.Int64).Value = id;
                return wrapper.Exec<DateTime>(cmd, (o) => o.GetDateTime(0))[0];
            }
        }

        public List<BackupPart> GetBackupParts()
        {
            SQLiteCommand cmd = new SQLiteCommand(@"SELECT * FROM `backupparts` ORDER BY `id` ASC");
            // Returns all parts in ascending id order; ids are read as 32-bit integers.
            return wrapper.Exec<BackupPart>(cmd, (o) =>
            {
                BackupPart part = new BackupPart();
                part.Id = o.GetInt32(o.GetOrdinal("id"));
                part.Created = o.GetDateTime(o.GetOrdinal("date"));
                return part;
            }).ToList();
        }
        /// <summary>
        /// A plain tree node holding a name with its files and subdirectories; the constructor sets
        /// both lists, so they start empty rather than null.
        /// </summary>
        public class Directory
        {
            private string name;
            private List<ApiFile> files;
            private List<Directory> directorys;

            public Directory()
            {
                Files = new List<ApiFile>();
                Directorys = new List<Directory>();
            }

            public string Name { get => name; set => name = value; }
            public List<ApiFile> Files { get => files; set => files = value; }
            public List<Directory> Directorys { get => directorys; set => directorys = value; }
        }

        public void Dispose()
        {
            lock (syncObj)
            {
                // Commits the pending transaction before closing, so everything written since the
                // last flush is kept.
                transaction.Commit();
                transaction.Dispose();// не факт что это нужно
                wrapper.Close();
                wrapper.Connection().Dispose();
            }

        }
        /// <summary>
        /// Receives Repair's progress as (done, total), where done is derived from the shrinking
        /// gap between the two counters.
        /// </summary>
        public delegate void RepairStatus(long offset, long count);
    }
}
