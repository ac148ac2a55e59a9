/*
 * Holds the choices for a backup plan: the available logical disks, the file-type groups, and
 * custom folders and files, plus Selected lists that record what was picked from them. The
 * available collections have internal setters and raise PropertyChanged only when they are
 * replaced by a different instance. The Disks collection is also watched: replacing it or changing
 * its contents recomputes AreAllLocalPartitionsNtfs. Name cleans every value assigned to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Backup.Annotations;
using DeviceNotificationService;

namespace Backup.ViewModel
{
    public class BackupPlanModel : INotifyPropertyChanged
    {
        private bool _areAllLocalPartitionsNtfs;
        private ObservableCollection<LogicalDisk> _disks;
        private ObservableCollection<FileType> _officeFileTypes;
        private ObservableCollection<FileType> _multiMediaTypes;
        private ObservableCollection<FileType> _individualFileTypes;
        private ObservableCollection<string> _customFolder;
        private ObservableCollection<string> _customFiles;
        private string _name;

        /// <summary>
        /// These start empty and raise no PropertyChanged when they are replaced.
        /// </summary>
        public List<LogicalDisk> SelectedDisks { get; set; }
        public ObservableCollection<FileType> SelectedFileTypes { get; set; }
        public List<string> SelectedCustomFolder { get; set; }
        public List<string> SelectedCustomFiles { get; set; }

        public BackupPlanModel()
        {
            SelectedDisks = new List<LogicalDisk>();
            SelectedFileTypes = new ObservableCollection<FileType>();
            SelectedCustomFolder = new List<string>();
            SelectedCustomFiles = new List<string>();

            // Assigning through the setters rather than the fields runs CheckPartitions and hooks
            // the Disks handler from the start. For the empty list, the flag becomes true.
            Disks = new ObservableCollection<LogicalDisk>();
            OfficeFileTypes = new ObservableCollection<FileType>();
            MultiMediaTypes = new ObservableCollection<FileType>();
            IndividualFileTypes = new ObservableCollection<FileType>();
            CustomFolder = new ObservableCollection<string>();
            CustomFiles = new ObservableCollection<string>();
        }

        private void CheckPartitions()
        {
            // All returns true for an empty list, so having no disks counts as all NTFS. The
            // comparison is exact and case-sensitive, so "ntfs" would not match.
            AreAllLocalPartitionsNtfs = Disks.All(logicalDisk => logicalDisk.FileSystem == "NTFS");
        }

        private void DisksOnCollectionChangedHandler(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            CheckPartitions();
        }

        public ObservableCollection<FileType> OfficeFileTypes
        {
            get { return _officeFileTypes; }
            internal set
            {
                // Equals compares collections by reference, so only a new instance raises a notice
                // here; adding items to the current one raises only its own CollectionChanged.
                if (Equals(value, _officeFileTypes)) return;
                _officeFileTypes = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<FileType> IndividualFileTypes
        {
            get { return _individualFileTypes; }
            internal set
            {
                if (Equals(value, _individualFileTypes)) return;
                _individualFileTypes = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<FileType> MultiMediaTypes
        {
            get { return _multiMediaTypes; }
            internal set
            {
                if (Equals(value, _multiMediaTypes)) return;
                _multiMediaTypes = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<LogicalDisk> Disks
        {
            get { return _disks; }
            internal set
            {
                if (Equals(value, _disks)) return;
                _disks = value;
                // The flag is computed for the new collection before subscribing. The subscription
                // then keeps it current on every later add, remove or replace.
                CheckPartitions();
                Disks.CollectionChanged += DisksOnCollectionChangedHandler;
                OnPropertyChanged();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                // Removes every run of characters that are neither word characters nor whitespace,
                // then cuts the result to 50 characters. For example, "Docs & Photos!" becomes
                // "Docs  Photos", with two spaces left. The check above compares the raw value, so
                // a value that cleans to the current name still raises the notice.
                _name = Regex.Replace(value, @"[^\w\s]+", "");
                // Count() enumerates the string's characters, so this is its length.
                if(_name.Count() > 50)
                    _name = _name.Substring(0, 50);
                OnPropertyChanged();
            }
        }
        
        public ObservableCollection<string> CustomFolder
        {
            get { return _customFolder; }
            internal set
            {
                if (Equals(value, _customFolder)) return;
                _customFolder = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<string> CustomFiles
        {
            get { return _customFiles; }
            internal set
            {
                if (Equals(value, _customFiles)) return;
                _customFiles = value;
                OnPropertyChanged();
            }
        }

        public bool AreAllLocalPartitionsNtfs
        {
            get { return _areAllLocalPartitionsNtfs; }
            internal set
            {
                // Raised only when the result actually changes, so disk changes that keep it the
                // same notify nothing.
                if (value.Equals(_areAllLocalPartitionsNtfs)) return;
                _areAllLocalPartitionsNtfs = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
