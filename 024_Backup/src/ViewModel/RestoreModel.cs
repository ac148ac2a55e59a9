/*
 * Backs the restore view for one backup file. It opens the file through a Restorer and lists its
 * backup parts; once LoadBackupPart has read one part's files, the user can browse folders, search
 * by file name and pick files. Browsing state is the _stack of folder names below a base path, and
 * Update, Back, OpenSubFolder and SetToBase rebuild Entries from it. The selection lives in
 * SelectedItems, whose setter also fills the count and total-size strings, and
 * StartRestorationFromSelectedItems hands it to the restorer on a pool thread. CloseBackup clears
 * this state and disposes the restorer, after which queued loads do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using Backup.Annotations;
using Backup.Api;
using Backup.Model.Vo;
using Backup.View.Windows;
using UpdateYeti.Utils;

namespace Backup.ViewModel
{
    public class RestoreModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Entries is rebuilt on a pool thread during LoadBackupPart and on the caller's thread
        /// elsewhere.
        /// </summary>
        public ThreadSafeObservableCollection<VersionEntryVo> Versions { get; set; }
        public ThreadSafeObservableCollection<BackupEntryVo> Entries { get; set; }
        public ThreadSafeObservableCollection<BackupPart> Parts { get; set; }

        private string[] _basePaths;
        private List<ApiFile> _baseFiles;
        private List<long> _deletesId;
        private Restorer _restorer;
        private bool _close;
        private string _searchString;
        private string _selectedFilesCount;
        private string _selectedFilesSumSize;
        private List<ApiFile> _allFiles;
        private List<ApiFile> _selectedItems;
        private string _name;
        private int _progress;
        private bool _loading;
        private Visibility _loadingVisibility;
        public List<ApiFile> AllFiles
        {
            get { return _allFiles; }
            set { _allFiles = value; }
        }
        /// <summary>
        /// Folder names from the chosen base path downward. An empty stack means the base view is
        /// shown.
        /// </summary>
        private List<string> _stack = new List<string>();

        #region hier wird alles geladen

        
        public RestoreModel(string filename, string jobName)
        {
            // A null job name falls back to the localized unknown-name text.
            Name = jobName ?? App.CurrentLanguage.RestoreUnkownJobName;
            Entries = new ThreadSafeObservableCollection<BackupEntryVo>();
            Versions = new ThreadSafeObservableCollection<VersionEntryVo>();
            try
            {
                // If opening fails, Parts stays null and the static ForceClose event is raised.
                // Because it is raised inside the constructor, it reaches only handlers attached
                // before this model was created.
                _restorer = new Restorer(filename);
                Parts = new ThreadSafeObservableCollection<BackupPart>();
                foreach (var backupPart in _restorer.Index.GetBackupParts())
                {
                    Parts.Add(backupPart);
                }
            }
            catch (CancelOpeningException e)
            {
                // A cancelled open closes without a message; any other error is shown first.
                if (ForceClose != null)
                    ForceClose.Invoke(this, null);
            }
            catch (Exception e)
            {
                MsgBox.Show(e.Message);
                if (ForceClose != null)
                    ForceClose.Invoke(this, null);
            }
        }

        #endregion finish

        public static event EventHandler ForceClose;

        #region start } close backup

        public void StartRestorationFromSelectedItems(StatusHandler statusHandler, string path)
        {
            // The pool thread waits half a second and then reads SelectedItems. The selection
            // current after that delay is what gets restored, not the one current at the call.
            ThreadPool.QueueUserWorkItem(c =>
            {
                Thread.Sleep(500);
                _restorer.RestoreAsync(SelectedItems, statusHandler, 3, path, false);
            });
        }

        public void SetSelection(List<BackupEntryVo> selectedItems)
        {
            var newList = new List<ApiFile>();
            foreach (var itme in selectedItems)
            {
                if (itme.ApiFile != null)
                    newList.Add(itme.ApiFile);
                else
                {
                    // At the base level the folder name is itself a base path; deeper down it is
                    // appended to the current path. For example, stack "C:","Users" with folder
                    // "Docs" gives "C:\Users\Docs". Entries that already carry a file are added as
                    // they are, without removing duplicates.
                    var path = _stack.Count == 0 ? itme.FolderName : GetFullPath() + "\\" + itme.FolderName;
                    var prefix = path.TrimEnd('\\') + "\\";
                    // Any file whose Path is the folder path or lies below it is selected. This
                    // needs _allFiles, so LoadBackupPart must have finished first.
                    newList.AddRange(_allFiles.Where(tmp => tmp.Path != null && (tmp.Path == path || tmp.Path.StartsWith(prefix, StringComparison.Ordinal))));
                }
            }
            SelectedItems = newList;
        }

        public void SetSelection(List<ApiFile> selectedItems)
        {
            // The caller's list is stored by reference, so a later CloseBackup empties that same
            // list.
            SelectedItems = selectedItems;
        }


        private static string SizeToString(float size)
        {
            // Each unit is the previous one divided by 1024, and the largest unit above 1 wins.
            // For example, 1536 bytes is 1.5 KB and shows as "1.50 KB", while exactly 1024 bytes
            // is not above 1 KB and shows as "1024 Bytes". The decimal separator follows the
            // current culture.
            var kb = size / 1024f;
            var mb = kb / 1024f;
            var gb = mb / 1024f;
            if (gb > 1f) return string.Format("{0:.00} GB", gb);
            if (mb > 1f) return string.Format("{0:.00} MB", mb);
            return kb > 1f ? string.Format("{0:.00} KB", kb) : string.Format("{0} Bytes", size);
        }


        /// <summary>
        /// Loads the incremental files of the given part.
        /// </summary>
        public void LoadBackupPart(BackupPart part)
        {
            // Loading and Progress are set on the caller's thread before queuing. Progress then
            // climbs by one per step to 5 on the pool thread, and those notices are raised from
            // that thread.
            Loading = true;
            Progress = 0;
            ThreadPool.QueueUserWorkItem(c =>
            {
                // Once CloseBackup has set _close, queued loads stop here.
                if (_close) return;

                try
                {
                    Progress++;
                    _allFiles = _restorer.Index.GetIncrementalFiles(part);
                    Progress++;
                    _basePaths = _restorer.Index.GetBasePaths();
                    Progress++;
                    // Files without a Path are the ones shown at the base level next to the base
                    // paths.
                    _baseFiles = _allFiles.Where(file => file.Path == null).ToList();                
                    Progress++;
                    // Update uses the current _stack; on a freshly opened backup it is empty, so
                    // the base view is built.
                    Update();
                    Progress++;
                    Loading = false;
                }
                catch (Exception)
                {
                    // A backup closed while this work item runs ends the load quietly.
                    if (!_close) throw;
                }
            });
        }

        /// <summary>
        /// Closes the connection to the backup.
        /// </summary>
        public void CloseBackup()
        {
            // Lists are cleared in place, so anything else holding them sees them empty too.
            // _close is set before disposing, so a load that runs meanwhile stops or swallows its
            // error.
            if (_allFiles != null)
                _allFiles.Clear();
            if (_selectedItems != null)
                _selectedItems.Clear();
            if (_stack != null)
                _stack.Clear();
            if (_baseFiles != null)
                _baseFiles.Clear();

            _basePaths = null;
            _close = true;
            // After a first close the restorer is null, so a second call only clears again.
            if (_restorer == null)
                return;
            Loading = true;
            _restorer.Dispose();
            _restorer = null;
            Loading = false;
        }
        #endregion

        public void Back()
        {
            Loading = true;
            // Needs at least one folder on the stack, since RemoveAt(-1) throws on an empty one.
            // Update then shows the parent level, or the base view once the stack is empty.
            _stack.RemoveAt(_stack.Count - 1);
            Update();
            Loading = false;
        }

        public void OpenSubFolder(string foldername)
        {
            Loading = true;
            // The name is appended as one path segment, so it should be a folder name as listed in
            // Entries.
            _stack.Add(foldername);
            Update();
            Loading = false;
        }

        private void SetToBase()
        {
            Entries.Clear();
            foreach (var path in _basePaths)
            {
                Entries.Add(new BackupEntryVo(this) { FolderName = path });
            }
            foreach (var file in _baseFiles)
            {
                Entries.Add(new BackupEntryVo(this) { ApiFile = file });
            }
            // Replacing the list resets navigation to the base level.
            _stack = new List<string>();
        }


        private string GetFullPath()
        {
            // For example, stack "C:","Users" builds "C:\Users\" and the trailing backslash is
            // removed, giving "C:\Users". An empty stack gives "".
            var sb = new StringBuilder();
            foreach (var s in _stack)
            {
                sb.AppendFormat("{0}\\", s);
            }
            if(sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                if (value == _progress) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        #region not important at the moment start

        private void Update()
        {
            if (_stack.Count == 0)
            {
                SetToBase();
                return;
            }
            var path = GetFullPath();
            var directorys = _restorer.Index.GetDirsInPath(path); ;
            // GetDirsInPath adds the backslash itself. Files get one only for a single-segment
            // path, so "C:" becomes "C:\" while "C:\Users" stays as it is.
            if (path.IndexOf('\\') == -1) path += "\\";
            var files = _restorer.Index.GetFilesInPath(path);
            Entries.Clear();
            // Below the base level, the list starts with an entry marked Navigation, then the
            // non-empty folder names, then the files.
            Entries.Add(new BackupEntryVo(this) { Navigation = true });
            foreach (var dir in directorys.Where(dir => !string.IsNullOrEmpty(dir)))
            {
                Entries.Add(new BackupEntryVo(this) { FolderName = dir });
            }

            foreach (var file in files)
            {
                Entries.Add(new BackupEntryVo(this) { ApiFile = file });
            }
        }

        
        private void m_searchBox_TextChanged()
        {
            // Clearing the search returns to the base view and drops the folder path.
            if (string.IsNullOrWhiteSpace(SearchString))
            {
                SetToBase();
                return;
            }
            // Searches every file of the loaded part, whatever folder is shown, for the text
            // anywhere in the file name and ignoring case. For example, "rep" matches
            // "Report.docx". It needs LoadBackupPart to have finished.
            var list = _allFiles.Where(item => Path.GetFileName(item.Name).ToLower().Contains(SearchString.ToLower()));
            Entries.Clear();
            foreach (var apiFile in list)
            {
                Entries.Add(new BackupEntryVo(this) { ApiFile = apiFile });
            }
        }

        #endregion

        public List<ApiFile> SelectedItems
        {
            get { return _selectedItems; }
            set
            {
                if (Equals(value, _selectedItems)) return;
                // The count and total size are derived before the list is stored. The Length
                // values are summed and passed as a float to SizeToString.
                SelectedFilesCount = value.Count.ToString(CultureInfo.InvariantCulture);
                SelectedFilesSumSize = SizeToString(value.Sum(item => item.Length));
                _selectedItems = value;
                OnPropertyChanged();
            }
        }

        #region normal

        public string SelectedFilesCount
        {
            get { return _selectedFilesCount; }
            internal set
            {
                if (value == _selectedFilesCount) return;
                _selectedFilesCount = value;
                OnPropertyChanged();
            }
        }
        public string SelectedFilesSumSize
        {
            get { return _selectedFilesSumSize; }
            internal set
            {
                if (value == _selectedFilesSumSize) return;
                _selectedFilesSumSize = value;
                OnPropertyChanged();
            }
        }


        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                OnPropertyChanged();
            }
        }
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                if (value == _searchString) return;
                _searchString = value;
                OnPropertyChanged();

                // The search runs synchronously on every change of the text, after the notice.
                m_searchBox_TextChanged();
            }
        }

        #endregion

        #region Loading

        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                if (value == _loadingVisibility) return;
                _loadingVisibility = value;
                OnPropertyChanged();
            }
        }
        public bool Loading
        {
            get { return _loading; }
            set
            {
                if (value.Equals(_loading)) return;
                _loading = value;
                // Visible while loading and Hidden otherwise, so the indicator keeps its layout
                // space.
                LoadingVisibility = _loading ? Visibility.Visible : Visibility.Hidden;
                OnPropertyChanged();
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
