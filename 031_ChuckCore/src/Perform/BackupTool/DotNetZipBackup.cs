using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChuckCore.Helpers;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using Ionic.Zip;
using SevenZip;

namespace ChuckCore.Perform.BackupTool
{
    /// <summary>
    /// Backs up the files of a group into a new zip archive (DotNetZip) in the destination folder,
    /// or in the application's backups folder when none is given; an entry keeps the file's path
    /// without the drive colon ("C:\a\b.txt" is "C\a\b.txt"). A file that is gone, can't be read
    /// or exceeds the size limit counts as failed. CompressionFinished comes at the end of every run.
    /// </summary>
    public class DotNetZipBackup : IBackup
    {
        private readonly DirectoryInfo _destination;
        private readonly List<FileInfo> _backupTasks = new List<FileInfo>();
        private readonly List<string> _failedFiles = new List<string>();
        private volatile bool _abort;

        public event EventHandler<FileNameEventArgs> FileCompressionStarted;
        public event EventHandler<ProgressEventArgs> Compressing;
        public event EventHandler<System.EventArgs> CompressionFinished;

        public DotNetZipBackup(DirectoryInfo destination)
        {
            _destination = destination;
        }

        public DotNetZipBackup(Uri destination) : this(new DirectoryInfo(destination.LocalPath))
        {
        }

        public List<FileState> FilesToBeSaved { get; set; } = new List<FileState>();
        public CGroup BackupGroup { get; set; }
        public string UserDefinedPassword { get; set; }

        /// <summary>The archive the last run wrote.</summary>
        public string ArchivePath { get; private set; }

        public List<string> GetListOfFilesToBeSaved()
        {
            return FilesToBeSaved.Select(state => state.FileName).Concat(_backupTasks.Select(file => file.FullName)).Distinct().ToList();
        }

        public List<string> GetListOfFailedFiles()
        {
            return new List<string>(_failedFiles);
        }

        public void AddBackupTask(FileInfo file)
        {
            _backupTasks.Add(file);
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when the given destination folder doesn't exist. With
        /// dobackup false nothing is archived and no file fails.
        /// </summary>
        public void RunBackup(long maxFileSizeInByte, bool dobackup = true)
        {
            _failedFiles.Clear();
            if (dobackup)
            {
                string folder = _destination != null ? _destination.FullName : GlobalVariables.BackupsDefaultDirectory;
                if (_destination == null)
                    Directory.CreateDirectory(folder);
                else if (!_destination.Exists)
                    throw new DirectoryNotFoundException("Backup folder not found: " + folder);
                ArchivePath = Path.Combine(folder, "Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
                List<string> files = GetListOfFilesToBeSaved();
                using (var zip = new ZipFile(ArchivePath))
                {
                    if (!string.IsNullOrEmpty(UserDefinedPassword))
                        zip.Password = UserDefinedPassword;
                    foreach (string file in files)
                    {
                        var info = new FileInfo(file);
                        if (!info.Exists || (maxFileSizeInByte > 0 && info.Length > maxFileSizeInByte))
                            _failedFiles.Add(file);
                        else
                            zip.AddFile(file, PathInArchive(info.DirectoryName));
                    }
                    zip.SaveProgress += (sender, e) => OnSaveProgress(e, files.Count);
                    bool saved;
                    try
                    {
                        zip.Save();
                        saved = !_abort;
                    }
                    catch (Exception e)
                    {
                        ActionPerformer.Log.LogException("Backup failed: " + ArchivePath, e);
                        saved = false;
                    }
                    // An aborted or failed archive saves no file.
                    if (!saved)
                    {
                        _failedFiles.Clear();
                        _failedFiles.AddRange(files);
                    }
                }
            }
            CompressionFinished?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>Adds one file to an archive, which is made when it doesn't exist yet.</summary>
        public void AddFile(Uri file, Uri backupFile, bool addFileToRootDirectoryInZipFile = false)
        {
            string archive = backupFile.LocalPath;
            using (ZipFile zip = File.Exists(archive) ? ZipFile.Read(archive) : new ZipFile(archive))
            {
                zip.UpdateFile(file.LocalPath, addFileToRootDirectoryInZipFile ? "" : PathInArchive(Path.GetDirectoryName(file.LocalPath)));
                zip.Save();
            }
        }

        public void Abort()
        {
            _abort = true;
        }

        private void OnSaveProgress(SaveProgressEventArgs e, int count)
        {
            if (_abort)
            {
                e.Cancel = true;
                return;
            }
            byte percent = (byte)(count == 0 ? 100 : e.EntriesSaved * 100 / count);
            if (e.EventType == ZipProgressEventType.Saving_BeforeWriteEntry)
                FileCompressionStarted?.Invoke(this, new FileNameEventArgs(e.CurrentEntry.FileName, percent));
            else if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
                Compressing?.Invoke(this, new ProgressEventArgs(percent, (byte)(count == 0 ? 0 : 100 / count)));
        }

        private static string PathInArchive(string directory)
        {
            return directory.Replace(":", "").TrimStart('\\', '/');
        }
    }
}
