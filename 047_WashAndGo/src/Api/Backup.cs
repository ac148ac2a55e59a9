using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ChuckCore.Model;
using GroupAction = ChuckCore.Model.Enums.Action;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;
using ChuckCore.Perform.BackupTool;

namespace WashAndGo.Api
{
    /// <summary>
    /// Saves the files a search found into a zip archive in the backup folder before they are
    /// cleaned, on a thread of its own. Without doBackup no archive is written, and the files go on
    /// to the cleaning as if they were saved.
    /// </summary>
    public class Backup
    {
        private readonly Search _search;

        internal Backup(Search search)
        {
            _search = search;
        }

        /// <summary>The folder the archives go to; the engine's own folder when not set.</summary>
        public static string DefaultBackupFolder { get; set; }

        public event EventHandler StatusChanged;
        public event EventHandler Finished;
        public event EventHandler DirectoryNotFoundError;

        public string UserDefinedPassword { get; set; }

        public long MaxBackupFileSize { get; set; } = long.MaxValue;

        public bool doBackup { get; set; } = true;

        /// <summary>Bytes of the files to be saved.</summary>
        public long BytesCount { get; private set; }

        public long CurrentBytesOffset { get; private set; }

        /// <summary>
        /// The archive; without one, the name the cleaning's protocol is saved under in the backup
        /// folder.
        /// </summary>
        public Uri BackupFile { get; private set; }

        /// <summary>Whether an archive was written.</summary>
        public bool HasBackupFile { get; private set; }

        internal Search Search => _search;

        /// <summary>Where archives and protocols go.</summary>
        internal static string Folder => string.IsNullOrEmpty(DefaultBackupFolder) ? ChuckCore.Helpers.GlobalVariables.BackupsDefaultDirectory : DefaultBackupFolder;

        /// <summary>Whether the backup groups of the rules were run.</summary>
        internal bool IsDone { get; private set; }

        public Cleaner CreateClean(Shredder.Shredder.DeleteMethods deleteMethod, ProtocolsType protocolsType, bool german)
        {
            return new Cleaner(_search, this, deleteMethod, protocolsType, german);
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            ActionPerformer performer = _search.ActionPerformer;
            try
            {
                List<CGroup> groups = Groups(performer, GroupAction.BACKUP);
                BytesCount = groups.SelectMany(group => group.States.GetListOfType<FileState>()).Distinct().Sum(state => state.Size);
                performer.MaxBackupFileSize = MaxBackupFileSize;
                performer.BackupUserDefinedPassword = UserDefinedPassword;
                if (!string.IsNullOrEmpty(DefaultBackupFolder))
                    performer.BackupDestionationDirectory = new DirectoryInfo(DefaultBackupFolder);
                performer.NotificationMediator.Compressing += OnCompressing;
                try
                {
                    Dictionary<long, bool> ignored = _search.IgnoredPatternIds();
                    foreach (CGroup group in groups)
                        performer.ExecuteGroup(_search.SyncLock, group, Shredder.Shredder.DeleteMethods.FAST, ignored, doBackup);
                    IsDone = true;
                }
                finally
                {
                    performer.NotificationMediator.Compressing -= OnCompressing;
                }
                string archive = (performer.LastBackup as DotNetZipBackup)?.ArchivePath;
                HasBackupFile = doBackup && archive != null && File.Exists(archive);
                BackupFile = new Uri(HasBackupFile ? archive : Path.Combine(Folder, "Clean_" + DateTime.Now.ToString("yyyyMMdd_HHmmss")));
                CurrentBytesOffset = BytesCount;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (DirectoryNotFoundException ex)
            {
                _search.ErrorHandler.LogException("Backup folder missing", ex);
                DirectoryNotFoundError?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _search.ErrorHandler.LogException("Backup failed", ex);
            }
            Finished?.Invoke(this, EventArgs.Empty);
        }

        private void OnCompressing(object sender, SevenZip.ProgressEventArgs e)
        {
            CurrentBytesOffset = BytesCount * e.PercentDone / 100;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The groups of the rules that do the action, in their order.</summary>
        internal static List<CGroup> Groups(ActionPerformer performer, params GroupAction[] actions)
        {
            return performer.Patterns.OfType<CGroup>().Where(group => actions.Contains(group.GroupAction))
                .OrderBy(group => group.ExecutionOrderIndex).ToList();
        }
    }
}
