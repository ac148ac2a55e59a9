using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Backup.Api;
using Backup.View.Views;
using Backup.View.Windows;
using DeviceNotificationService;

namespace Backup
{
    /// <summary>
    /// One backup plan, saved with the job list: what to back up (whole folders and file types per disk, single
    /// files), where (a sub path on the volume with the given serial number) and when. A run writes the files into
    /// the archive through the backup engine: the first run, a renewal or a plan that is not incremental creates the
    /// archive, later runs add the new and changed files as a new backup part and mark the deleted ones.
    /// </summary>
    public class BackupJob : IDisposable
    {
        public delegate void JobEventHandler(BackupJob sender);
        public delegate void DeviceEventHandler(BackupJob sender, string device);
        public delegate void ScanDeviceEventHandler(BackupJob sender, string device, ulong offset, ulong count);
        public delegate void FilesRemainingEventHandler(BackupJob sender, int offset, int count);
        public delegate void ShadowCopyEventHandler(BackupJob sender, long count);
        public delegate void ShadowCopyProgressEventHandler(BackupJob sender, long offset, long count);

        /// <summary>
        /// Raised by every job when a run starts and when it has ended.
        /// </summary>
        public static event EventHandler JobStart;
        public static event EventHandler JobDone;

        public event EventHandler Started;
        public event JobEventHandler LoadBackupFiles;
        public event DeviceEventHandler LoadDevice;
        public event ScanDeviceEventHandler ScanDevice;
        public event FilesRemainingEventHandler FilesRemaining;
        public event ShadowCopyEventHandler CreateShadowCopys;
        public event ShadowCopyProgressEventHandler BackupShadowCopys;
        public event JobEventHandler ClosingBackup;
        public event EventHandler Finnish;

        private readonly object _lock = new object();
        private Backuper _backuper;
        private bool _canceled;

        public BackupJob()
        {
            Disks = new List<Disk>();
            StaticFiles = new List<string>();
        }

        public string Name { get; set; }

        public string Password { get; set; }

        public List<Disk> Disks { get; set; }

        public List<string> StaticFiles { get; set; }

        public IntervalTypes Interval { get; set; }

        /// <summary>
        /// The volume whose arrival starts the job (interval Detection).
        /// </summary>
        public string AutoDetectVolumeSerialNumber { get; set; }

        /// <summary>
        /// The volume that holds the archive, and the archive's path on it ("\name.abbackup"). Without a serial
        /// number the sub path is the whole path.
        /// </summary>
        public string VolumeSerialNumber { get; set; }

        public string SubPath { get; set; }

        public bool Incremental { get; set; }

        /// <summary>
        /// End of the last complete run, in UTC.
        /// </summary>
        public DateTime LastRun { get; set; }

        public MyException LastException { get; set; }

        [XmlIgnore]
        public bool IsRunning { get; private set; }

        /// <summary>
        /// The archive's path: the sub path on the drive that now holds the volume. Throws
        /// DirectoryNotFoundException when that volume is not attached.
        /// </summary>
        public string GetPath()
        {
            if (string.IsNullOrEmpty(VolumeSerialNumber))
            {
                return SubPath;
            }
            LogicalDisk disk = LogicalDisk.GetDisks(false).FirstOrDefault(d => d.VolumeSerialNumber == VolumeSerialNumber);
            if (disk == null)
            {
                throw new DirectoryNotFoundException(string.Format(Text("SaveAs_NoDevice"), "{" + VolumeSerialNumber + "}"));
            }
            return disk.DeviceID + SubPath;
        }

        /// <summary>
        /// Starts a run on its own thread, unless one is running; automatic runs (by the timer) run at a lower
        /// priority. With renew the archive is created anew.
        /// </summary>
        public void Start(bool automatic, bool renew = false)
        {
            lock (_lock)
            {
                if (IsRunning) return;
                IsRunning = true;
                _canceled = false;
            }
            var thread = new Thread(() => Run(renew))
            {
                IsBackground = true,
                Priority = automatic ? ThreadPriority.BelowNormal : ThreadPriority.Normal
            };
            thread.Start();
        }

        /// <summary>
        /// Stops a running job: files not yet read are skipped and the archive is closed with what it holds. Returns
        /// once the archive is closed.
        /// </summary>
        public void Cancel()
        {
            Backuper backuper;
            lock (_lock)
            {
                if (!IsRunning) return;
                _canceled = true;
                backuper = _backuper;
            }
            if (backuper != null) backuper.Dispose(true);
        }

        public void Dispose()
        {
            Cancel();
        }

        private void Run(bool renew)
        {
            if (JobStart != null) JobStart(this, EventArgs.Empty);
            if (Started != null) Started(this, EventArgs.Empty);
            try
            {
                string path = GetPath();
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                if (LoadBackupFiles != null) LoadBackupFiles(this);

                bool open = Incremental && !renew && File.Exists(path);
                Backuper backuper;
                try
                {
                    backuper = open ? Backuper.Open(path, Password) : Backuper.Create(path, Password);
                }
                catch (BackupBrokenAndIndexNotFoundException e)
                {
                    throw new IOException(Text("BackupJob_BackupIsBroken"), e);
                }
                lock (_lock) _backuper = backuper;
                try
                {
                    backuper.CompressionLevel = Settings.COMPRESSION ? CompressionLevels.Normal : CompressionLevels.None;
                    List<ApiFile> previous = open ? backuper.Index.GetIncrementalFiles() : new List<ApiFile>();
                    List<string> files = CollectFiles(path);
                    ThrowIfCanceled();

                    var known = new Dictionary<string, ApiFile>(StringComparer.OrdinalIgnoreCase);
                    foreach (ApiFile file in previous) known[Normalize(file.Path)] = file;
                    var changed = new List<BackupFile>();
                    foreach (string file in files)
                    {
                        BackupFile backupFile;
                        try
                        {
                            backupFile = BackupFile.Create(file);
                        }
                        catch (Exception)
                        {
                            continue; // gone since it was found
                        }
                        ApiFile old;
                        known.TryGetValue(file, out old);
                        if (old == null || old.LastWriteTimeUtc < backupFile.LastWriteTimeUtc)
                            changed.Add(backupFile);
                    }

                    var status = new StatusHandler(TimeSpan.FromSeconds(1));
                    StatusHandler.StatusEventHandler progress = (sender, value, count) =>
                    {
                        if (FilesRemaining != null) FilesRemaining(this, (int)value, (int)count);
                    };
                    status.Begin += progress;
                    status.Update += progress;
                    backuper.AddFiles(changed.ToArray(), status);
                    ThrowIfCanceled();
                    if (backuper.NotBackuped.Count > 0) BackupLockedFiles(backuper);

                    // Each version of a file that is gone is marked deleted in this part, so the newest state no
                    // longer lists it (nor do the earlier parts: the index leaves out a file marked later). A version
                    // that a new one replaced stays unmarked: the file lists all its versions, each earlier part
                    // gives its own and the newest state the newest one.
                    var current = new HashSet<string>(files, StringComparer.OrdinalIgnoreCase);
                    backuper.Index.DeleteFiles(backuper.Index.GetAllFiles().Where(f => !current.Contains(Normalize(f.Path))).ToList());
                    if (ClosingBackup != null) ClosingBackup(this);
                }
                finally
                {
                    lock (_lock) _backuper = null;
                    backuper.Dispose(_canceled);
                }
                ThrowIfCanceled();
                LastRun = DateTime.Now.ToUniversalTime();
                LastException = null;
            }
            catch (Exception e)
            {
                // A cancelled run ends without an error, whatever the closing archive threw.
                if (!_canceled) LastException = new MyException(e);
            }
            finally
            {
                IsRunning = false;
                if (Finnish != null) Finnish(this, EventArgs.Empty);
                if (JobDone != null) JobDone(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The files of the plan as they are now: the folders, the files of the chosen types on each disk and the
        /// single files, without the archive and its index files.
        /// </summary>
        private List<string> CollectFiles(string archive)
        {
            var files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string target = Path.GetFullPath(archive);
            Action<string> add = file =>
            {
                ThrowIfCanceled();
                if (!file.StartsWith(target, StringComparison.OrdinalIgnoreCase)) files.Add(file);
            };

            foreach (Disk disk in Disks)
            {
                if (disk.Dirs.Count == 0 && disk.FileTypes.Count == 0) continue;
                if (LoadDevice != null) LoadDevice(this, disk.Device.Name);
                disk.Check();

                foreach (string dir in disk.Dirs)
                {
                    if (Directory.Exists(dir)) Walk(dir, add);
                }

                if (disk.FileTypes.Count > 0)
                {
                    var types = new HashSet<string>(disk.FileTypes, StringComparer.OrdinalIgnoreCase);
                    ulong scanned = 0;
                    Walk(disk.Device.Name + Path.DirectorySeparatorChar, file =>
                    {
                        if (++scanned % 100 == 0 && ScanDevice != null) ScanDevice(this, disk.Device.Name, scanned, 0);
                        if (types.Contains(Path.GetExtension(file))) add(file);
                    });
                }
            }

            foreach (string file in StaticFiles)
            {
                if (File.Exists(file)) add(file);
            }
            return files.ToList();
        }

        /// <summary>
        /// Every file below the folder; folders that can't be read and junctions are skipped.
        /// </summary>
        private static void Walk(string folder, Action<string> found)
        {
            string[] files, folders;
            try
            {
                files = Directory.GetFiles(folder);
                folders = Directory.GetDirectories(folder);
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
            foreach (string file in files) found(file);
            foreach (string sub in folders)
            {
                if ((File.GetAttributes(sub) & FileAttributes.ReparsePoint) == 0) Walk(sub, found);
            }
        }

        /// <summary>
        /// Files that were in use are read again from a shadow copy of their volume; without shadow copies the
        /// advert for them is shown.
        /// </summary>
        private void BackupLockedFiles(Backuper backuper)
        {
            if (!App.UseShadowCopys)
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() => new ShadowCopyAdvertsViewer().ShowDialog()));
                return;
            }

            List<string> locked = backuper.NotBackuped.Select(item => item.Key).ToList();
            backuper.NotBackuped.Clear();
            if (CreateShadowCopys != null) CreateShadowCopys(this, locked.Count);
            long done = 0;
            foreach (IGrouping<string, string> volume in locked.GroupBy(Path.GetPathRoot))
            {
                using (var shadowCopy = new ShadowCopy(volume.Key))
                {
                    foreach (string file in volume)
                    {
                        if (BackupShadowCopys != null) BackupShadowCopys(this, done++, locked.Count);
                        BackupFile backupFile;
                        try
                        {
                            backupFile = BackupFile.Create(file);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        backupFile.Path = shadowCopy.GetPath(file);
                        backuper.AddFile(backupFile);
                    }
                }
            }
        }

        private void ThrowIfCanceled()
        {
            if (_canceled) throw new OperationCanceledException();
        }

        /// <summary>
        /// The index joins folder and name with a backslash; here paths use the system's separator.
        /// </summary>
        private static string Normalize(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string Text(string key)
        {
            AbFlexTrans.LanguageInfo language = Settings.Language;
            return language == null ? key : language.GetEntry(key);
        }

        /// <summary>
        /// What the plan takes from one disk: whole folders (a folder "C:\" is the whole drive) and the files of
        /// the given extensions (".doc") anywhere on it.
        /// </summary>
        public class Disk
        {
            public Disk()
            {
                Dirs = new List<string>();
                FileTypes = new List<string>();
            }

            public Disk(LogicalDisk device) : this()
            {
                Device = device;
            }

            public LogicalDisk Device { get; set; }

            public List<string> Dirs { get; set; }

            public List<string> FileTypes { get; set; }

            /// <summary>
            /// Throws BadDiskException when the drive now holds another volume than the one the plan was made on.
            /// </summary>
            internal void Check()
            {
                if (!Device.HasVolumeSerialNumber) return;
                LogicalDisk current = LogicalDisk.GetDisks(false).FirstOrDefault(d => d.DeviceID == Device.DeviceID);
                if (current == null || current.VolumeSerialNumber != Device.VolumeSerialNumber)
                {
                    throw new BadDiskException(Device.DeviceID);
                }
            }

            public class BadDiskException : Exception
            {
                public BadDiskException(string device) : base(string.Format(Text("BackupJob_WongDevice"), device))
                {
                }
            }
        }
    }
}
