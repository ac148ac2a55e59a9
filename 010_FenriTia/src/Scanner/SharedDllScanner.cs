/*
 * Looks up the file paths listed as value names under the machine-wide SharedDLLs key and reports
 * each one that passes AbScannerUtils.IsValidFullPath but names no existing file, raising
 * OnEntryFound with a result item whose value text and value name are both that path. Execute runs
 * the scan only when CanExecute, which the constructor fixes to true, and ShouldExecute are both
 * set. The constructor also derives upper-case Windows folder paths from the system folder.
 */
#region

using System;
using System.IO;
using System.Linq;
using FenriTia.Events;
using FenriTia.Interfaces;
using ZenvaViaWrapper;
using Microsoft.Win32;

#endregion

namespace FenriTia.Scanner
{
    /// <summary>
    ///     This scanner will look for paths in the shared dll registry key that are invalid.
    ///     As nice as it is to think, this cleaner can't be run alone in a system. There's just too many things that are in the shared dll key that are legit but just
    ///     no longer exist
    /// </summary>
    public class SharedDllScanner : ScannerBase, IScanner
    {
        // What will it be called in the GUI
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        // Flags
        private readonly bool _canExecute;
        private bool _shouldExecute;

        // Directory stuff
        private readonly string _system32Directory;
        private readonly string _userProgramsDirectory;
        private readonly string _windowsDirectory;
        private readonly string _fontsDirectory;
        private readonly string _programsDirectory;

        /// <summary>
        /// Each event's backing delegate starts as an empty lambda, so raising it with no
        /// subscribers does not throw, and removing every handler still leaves that lambda in
        /// place.
        /// </summary>
        private EntryFoundEvent OnEntryFoundEvent = (entryFound) => { };
        public new event EntryFoundEvent OnEntryFound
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
            // Every assignment notifies, even when the new value equals the old one.
            set
            {
                _shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChangedEvent();
            }
        }

        public bool CanExecute
        {
            get { return _canExecute; }
        }

        private readonly ZenvaVia _registry = new ZenvaVia();

        public SharedDllScanner()
        {
            _canExecute = true;
            // Going through the property raises both change notifications during construction;
            // only the empty lambda is attached then, so no handler runs.
            ShouldExecute = true;
            // The trailing separator lets folder names be appended directly, e.g. a system folder
            // of C:\Windows\System32 becomes C:\WINDOWS\SYSTEM32\.
            _system32Directory = Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + Path.DirectorySeparatorChar;
            _userProgramsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper() + Path.DirectorySeparatorChar;
            // Cuts at SYSTEM32: C:\WINDOWS\SYSTEM32\ gives C:\WINDOWS\, and the programs path
            // below then cuts at WINDOWS to give C:\PROGRAM FILES\. If either marker is missing,
            // IndexOf returns -1 and Substring throws, so construction fails.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf(@"SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + @"FONTS\";
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf(@"WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + @"PROGRAM FILES\";
        }

        /// <summary>
        /// Init and CleanUp both return the CanExecute flag, which the constructor fixes to true,
        /// so both yield true.
        /// </summary>
        public new bool Init()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        public void Execute()
        {
            if (!CanExecute)
                return;

            if (!ShouldExecute)
                return;

            SharedDllScan(@"SOFTWARE\Microsoft\Windows\CurrentVersion\SharedDLLs");
        }

        /// <summary>
        /// Reads the value names from the local-machine hive in the default view; File.Exists also
        /// returns false for directories and for paths the process cannot access, so such names are
        /// reported as well.
        /// </summary>
        private void SharedDllScan(string subKey)
        {
            var values = _registry.GetAllValues(RegistryHive.LocalMachine, subKey);
            foreach (var val in values)
            {
                if (!AbScannerUtils.IsValidFullPath(val)) continue;
                if (!File.Exists(val))
                    OnEntryFoundEvent(new RenvaToResultItem(RegistryHive.LocalMachine, subKey, val, RegistryView.Default, RenvaToTypeEnum.SharedDll, MelvaTroActionEnum.CleanValue, true, val));
            }
        }

        private string TestSystemPaths(string path)
        {
            var res = path.ToUpper();

            if (res.Contains("%"))
            {
                if (res.Contains(@"%PROGRAMFILES%"))
                    res = res.Replace(@"%PROGRAMFILES%", _programsDirectory);
                else
                    if (res.Contains(@"%SYSTEM%"))
                        res = res.Replace(@"%SYSTEM%", _system32Directory);
                    else
                        if (res.Contains(@"%WINDOWS%"))
                            res = res.Replace(@"%WINDOWS%", _windowsDirectory);
            }

            return res;
        }

        public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        /// <summary>
        /// Falls back to "Shared DLL" while Name is unset or whitespace.
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(_name) ? "Shared DLL" : _name;
        }
    }
}
