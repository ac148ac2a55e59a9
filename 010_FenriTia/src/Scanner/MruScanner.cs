#region

using System;
using System.Linq;
using System.Text;
using FenriTia.Events;
using FenriTia.Interfaces;
using ZenvaViaWrapper;
using Microsoft.Win32;

#endregion

namespace FenriTia.Scanner
{
    /// <summary>
    /// Scans the current user's recent-item lists and reports every value of each qualifying key
    /// as a value to clean. Each listed path and each of its subkeys is read.
    /// </summary>
    public class MruScanner : ScannerBase, IScanner
    {
        // What will it be called in the GUI
        private string _name;
        public string Name
        {
            get { return _name;}
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        // Flags
        private readonly bool _canExecute;
        private bool _shouldExecute;

        // All MRU's are here
        private readonly string[] _mruPaths = new[]
                                                  {
                                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\Map Network Drive MRU", //Network Drive MRU
                                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs", // Windows Recent Docs
                                                       @"Software\Microsoft\Internet Explorer\TypedURLs", //Typed URLs
                                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU", // Run MRU
                                                       @"Software\Microsoft\Search Assistant\ACMru\5603", // Search Assistant 5603
                                                       @"Software\Microsoft\Search Assistant\ACMru\5001", // Search Assistant 5001
                                                       @"Software\Microsoft\Search Assistant\ACMru\5647", // Search Assistant 5647
                                                       @"Software\Microsoft\Windows\CurrentVersion\Applets\Wordpad\Recent File List", // Wordpad Recent File List
                                                       @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit\Favorites", // Regedit Favorites
                                                       @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit", // Regedit History
                                                       @"Software\Microsoft\Windows\CurrentVersion\Applets\Paint\Recent File List", // Paint Recent File History
                                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\LastVisitedMRU", // Last Visited Create\Open MRU
                                                       @"Software\Microsoft\Windows\CurrentVersion\Explorer\Wallpaper\MRU", // Desktop wallpaper history
                                                       @"Software\Microsoft\MediaPlayer\Player\RecentFileList", // Media Player Recent File History
                                                       @"Software\Microsoft\MediaPlayer\Player\RecentURLList" // Media Player Recent URL History 
                                                   };


        /// <summary>
        /// Starts as an empty delegate so the event can be raised without a null check when nobody
        /// has subscribed.
        /// </summary>
        private EntryFoundEvent OnEntryFoundEvent = (entryFound) => { };
        public event EntryFoundEvent OnEntryFound
        {
            add { OnEntryFoundEvent += value; }
            remove { OnEntryFoundEvent -= value; }
        }

        private ShouldExecuteChangedEvent OnShouldExecuteChangedEvent = () => { };
        public event ShouldExecuteChangedEvent OnShouldExecuteChanged
        {
            add { OnShouldExecuteChangedEvent += value; }
            remove { OnShouldExecuteChangedEvent -= value; }
        }

        private ScanProgressEvent OnScanProgressEvent = (scanProgress) => { };
        public event ScanProgressEvent OnScanProgress
        {
            add { OnScanProgressEvent += value; }
            remove { OnScanProgressEvent -= value; }
        }

        public bool ShouldExecute
        {
            get { return _shouldExecute; }
            set
            {
                _shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                // Raised on every assignment, even when the value does not change, so listeners
                // should expect repeat notifications.
                OnShouldExecuteChangedEvent();
            }
        }

        public bool CanExecute
        {
            get { return _canExecute; }
        }

        private readonly ZenvaVia _registry = new ZenvaVia();

        /// <summary>
        /// The backing fields are set directly here, so no change notification or ShouldExecute
        /// event fires during construction.
        /// </summary>
        public MruScanner()
        {
            _shouldExecute = true;
            _canExecute = true;
        }

        public bool Init()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        /// <summary>
        /// Scans the paths in array order. Nothing is reported unless both flags are true.
        /// </summary>
        public void Execute()
        {
            if (!CanExecute)
                return;

            if (!ShouldExecute)
                return;

            foreach (var mruPath in _mruPaths)
                ScanMru(mruPath);
        }

        /// <summary>
        /// A key, the path itself or one of its subkeys, is only reported if at least one of its
        /// value names passes CheckIfMru. Once it passes, every value in it is reported, including
        /// names that do not match.
        /// </summary>
        public void ScanMru(string mruPath)
        {
            // A subkey that is listed itself, such as Regedit\Favorites under Regedit, is read as
            // its own path only, so its values are reported once.
            var regKeys = new[] { mruPath }.Concat(_registry.GetAllSubKeys(RegistryHive.CurrentUser, mruPath).Select(k => mruPath + @"\" + k)
                .Where(k => !_mruPaths.Contains(k, StringComparer.OrdinalIgnoreCase)));
            foreach (var regKey in regKeys)
            {
                var regKeyValues = _registry.GetAllValues(RegistryHive.CurrentUser, regKey); // We now have every value for the current regKey
                // Create a stupid looking LINQ statement to find anything that looks like numeric or MRU
                if (!regKeyValues.Where(CheckIfMru).Any()) continue;

                foreach (var regVal in regKeyValues)
                {
                    // A base key is opened for each value and never disposed, so the handles stay
                    // open until they are collected.
                    var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
                    // ReSharper disable once PossibleNullReferenceException
                    var regPath = baseKey.OpenSubKey(regKey);

                    // If the key has vanished since it was listed, this leaves the whole scan
                    // of this path, so later subkeys are skipped as well.
                    if (regPath == null)
                        return;

                    // Binary data is read as UTF-16 text; other value kinds use their text form.
                    // A value that has vanished is skipped.
                    var rawValue = regPath.GetValue(regVal);
                    if (rawValue == null)
                        continue;
                    var rawBytes = rawValue as byte[];
                    var value = rawBytes != null ? Encoding.Unicode.GetString(rawBytes) : rawValue.ToString();
                    OnEntryFoundEvent(new RenvaToResultItem(RegistryHive.CurrentUser, regKey, value, RegistryView.Default, RenvaToTypeEnum.Mru, MelvaTroActionEnum.CleanValue, true, regVal));
                }
            }
        }

        /// <summary>
        /// Only names that parse as a 16-bit signed integer count. For example "12" passes, while
        /// "40000" is out of range and fails.
        /// </summary>
        private static bool IsNumeric(string value)
        {
            short number;
            return short.TryParse(value, out number);
        }

        /// <summary>
        /// The name is upper-cased first, so the substring tests ignore case. For example "MRUList"
        /// matches on "MRU".
        /// </summary>
        private bool CheckIfMru(string value)
        {
            var upper = value.ToUpper();
            return IsNumeric(upper) || upper.Contains("MRU") || upper.Contains("FILE") || upper.Contains("HISTORY") || upper.Contains("LIST") || upper.Contains("URL")
                   || upper.Contains("RECENT") || upper.Contains("LAST");
        }

        public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        public override string ToString()
        {
            // An unset, empty or blank name falls back to the default label.
            return string.IsNullOrWhiteSpace(_name) ? "MRU" : _name;
        }
    }
}
