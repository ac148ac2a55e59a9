/*
 * Holds three startup key paths under the local-machine hive and, when run, reads the values of
 * each one in turn through the registry wrapper. CanExecute is fixed to true by the constructor,
 * so ShouldExecute alone decides whether Execute reads anything. Name, ShouldExecute and the three
 * events follow the same pattern of property-change notification and event backing fields that
 * start as empty delegates.
 */
#region

using System;
using FenriTia.Events;
using FenriTia.Interfaces;
using ZenvaViaWrapper;
using Microsoft.Win32;

#endregion

namespace FenriTia.Scanner
{
    /// <summary>
    ///     This scanner scans the Startup Registry keys for invalid paths
    /// </summary>
    public class StartupScanner : ScannerBase, IScanner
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

        private ZenvaVia _registry = new ZenvaVia();

        // All startup paths are here
        private readonly string[] _startupPaths = new[]
                                                  {
                                                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                                                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce",
                                                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnceEx",
                                                   };

        /// <summary>
        /// Starting each backing delegate as an empty lambda means raising it needs no null check,
        /// even after every subscriber has left.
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

        public StartupScanner()
        {
            _canExecute = true;
            // Assigning through the property raises NotifyPropertyChanged and
            // OnShouldExecuteChanged during construction, reaching only the empty lambda at that
            // point.
            ShouldExecute = true;
        }

        /// <summary>
        /// Init and CleanUp return the flag the constructor fixes to true.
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

            // Keys are read in array order: Run, then RunOnce, then RunOnceEx.
            foreach (var startupPath in _startupPaths)
                ScanStartup(startupPath);
        }

        private void ScanStartup(string startupPath)
        {
            // Values come from the local-machine hive in the default registry view.
            var regKeyValues = _registry.GetAllValues(RegistryHive.LocalMachine, startupPath);
            foreach (var regKeyValue in regKeyValues)
            {
            }
        }

        public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        /// <summary>
        /// Falls back to "Startup" while Name is unset or whitespace.
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(_name) ? @"Startup" : _name;
        }
    }
}
