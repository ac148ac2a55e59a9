using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;
using GroupAction = ChuckCore.Model.Enums.Action;

namespace WashAndGo.Api
{
    /// <summary>
    /// Cleans the traces a search found, on a thread of its own: it runs the rules' delete, mailbox
    /// and registry groups, lists the files that stayed and writes the protocol.
    /// </summary>
    public class Cleaner
    {
        private readonly Search _search;
        private readonly Shredder.Shredder.DeleteMethods _deleteMethod;
        private readonly ProtocolsType _protocolsType;
        private readonly bool _german;
        private CleanProtocol _protocol;

        internal Cleaner(Search search, Backup backup, Shredder.Shredder.DeleteMethods deleteMethod, ProtocolsType protocolsType, bool german)
        {
            _search = search;
            Backup = backup;
            _deleteMethod = deleteMethod;
            _protocolsType = protocolsType;
            _german = german;
        }

        public event EventHandler StatusChanged;
        public event EventHandler Finished;

        /// <summary>The backup made before; null for a cleaning without one.</summary>
        public Backup Backup { get; }

        public long TracesToBeDeletedCount { get; private set; }

        public long CurrentOffset { get; private set; }

        public bool IsCreatingProtocol { get; private set; }

        /// <summary>Files and folders that are still there after the cleaning.</summary>
        public List<string> NotDeletedFiles { get; } = new List<string>();

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        public CleanProtocol CreateCleanProtocol()
        {
            return _protocol ?? (_protocol = NewProtocol(new List<AbstractState>()));
        }

        /// <summary>
        /// Has Windows delete the files that stayed at the next start.
        /// </summary>
        public void DeleteNotDeletedFilesOnRestart()
        {
            foreach (string file in NotDeletedFiles)
            {
                try
                {
                    if (!MoveFileEx(file, null, MOVEFILE_DELAY_UNTIL_REBOOT))
                        _search.ErrorHandler.LogException("Can't delete at restart: " + file, new Win32Exception());
                }
                catch (Exception ex)
                {
                    _search.ErrorHandler.LogException("Can't delete at restart: " + file, ex);
                }
            }
        }

        private void Run()
        {
            var traces = new List<AbstractState>();
            try
            {
                ActionPerformer performer = _search.ActionPerformer;
                Dictionary<long, bool> ignored = _search.IgnoredPatternIds();
                // Without a backup the backup groups still run, without an archive, to hand their
                // files on to the delete groups.
                if (Backup == null || !Backup.IsDone)
                {
                    foreach (CGroup group in Backup.Groups(performer, GroupAction.BACKUP))
                        performer.ExecuteGroup(_search.SyncLock, group, _deleteMethod, ignored, false);
                }
                List<CGroup> groups = Backup.Groups(performer, GroupAction.DELETE, GroupAction.REPLACE_REGEXES, GroupAction.CHANGE_REGISTRY_VALUES);
                foreach (CGroup group in groups)
                {
                    foreach (AbstractState state in group.States.GetCopyOfElements().Where(state => !Search.IsTrace(state) && Search.IsLeftOut(state, ignored)))
                        group.States.Remove(state);
                }
                traces = groups.SelectMany(group => group.States.GetCopyOfElements()).Distinct()
                    .Where(state => Search.IsTrace(state) && !Search.IsLeftOut(state, ignored)).ToList();
                TracesToBeDeletedCount = traces.Count;
                StatusChanged?.Invoke(this, EventArgs.Empty);
                var traceSet = new HashSet<AbstractState>(traces);
                long offset = 0;
                EventHandler<TracesDeletedEventArgs> deleting = (sender, e) =>
                {
                    CurrentOffset = Math.Min(TracesToBeDeletedCount, offset + e.CurrentOffset);
                    StatusChanged?.Invoke(this, EventArgs.Empty);
                };
                performer.NotificationMediator.DeletingData += deleting;
                try
                {
                    foreach (CGroup group in groups)
                    {
                        int count = group.States.GetCopyOfElements().Count(traceSet.Contains);
                        performer.ExecuteGroup(_search.SyncLock, group, _deleteMethod, ignored);
                        offset += count;
                        CurrentOffset = Math.Min(TracesToBeDeletedCount, offset);
                        StatusChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
                finally
                {
                    performer.NotificationMediator.DeletingData -= deleting;
                }
                NotDeletedFiles.AddRange(traces.OfType<DiskDataState>().Select(state => state.GetName()).Where(name => File.Exists(name) || Directory.Exists(name)));
            }
            catch (Exception ex)
            {
                _search.ErrorHandler.LogException("Cleaning failed", ex);
            }
            IsCreatingProtocol = true;
            StatusChanged?.Invoke(this, EventArgs.Empty);
            _protocol = NewProtocol(traces);
            IsCreatingProtocol = false;
            StatusChanged?.Invoke(this, EventArgs.Empty);
            Finished?.Invoke(this, EventArgs.Empty);
        }

        private CleanProtocol NewProtocol(List<AbstractState> traces)
        {
            DateTime time = DateTime.Now;
            string basePath = Backup?.BackupFile?.LocalPath ?? Path.Combine(Api.Backup.Folder, "Clean_" + time.ToString("yyyyMMdd_HHmmss"));
            bool hasBackup = Backup != null && Backup.HasBackupFile;
            var notDeleted = new HashSet<string>(NotDeletedFiles);
            return new CleanProtocol
            {
                Time = time,
                TracesCount = TracesToBeDeletedCount,
                FileGarbageMegaBytes = traces.OfType<DiskDataState>().Where(state => !notDeleted.Contains(state.GetName())).Sum(state => state.Size) / 1048576.0,
                BasePath = basePath,
                BackupFile = hasBackup ? basePath : null,
                HasUserDefinedPassword = hasBackup && !string.IsNullOrEmpty(Backup.UserDefinedPassword),
                ProtocolsType = _protocolsType,
                German = _german,
                Lines = traces.Select(Search.Describe).Select(name => (notDeleted.Contains(name) ? "! " : "") + name).ToList()
            };
        }

        private const int MOVEFILE_DELAY_UNTIL_REBOOT = 4;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool MoveFileEx(string existingFileName, string newFileName, int flags);
    }
}
