/*
 * Looks through the machine-wide Uninstall key for programs whose UninstallString points at a file
 * that no longer exists, raising OnEntryFound for each with the key path, the string, the registry
 * view and the value name. Execute stores the registry view in the shared _registryView field and
 * then calls UninstallSoftware, which reads that field, once per view: both the 32-bit and 64-bit
 * views when a 64-bit process runs on a 64-bit system, otherwise the default view only.
 */
#region

using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security.AccessControl;
using FenriTia.Events;
using FenriTia.Interfaces;
using ZenvaViaWrapper;
using Microsoft.Win32;

#endregion

namespace FenriTia.Scanner
{
    /// <summary>
    ///     This scanner will scan the list of installed software to determine if there are any invalid paths. Checks paths for
    ///     your programs directories as well
    /// </summary>
    public class SoftwarePathScanner : ScannerBase, IScanner
    {
        // Flags
        private readonly bool _canExecute;
        private bool _shouldExecute;

        /// <summary>
        /// Holds RegistryView.Default until Execute sets it; calling UninstallSoftware directly
        /// uses whichever view was set last.
        /// </summary>
        private RegistryView _registryView;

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

        // This is the main uninstallation registry path
        private string _uninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        // This is our registry wrapper
        private readonly ZenvaVia _registry = new ZenvaVia();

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

        public SoftwarePathScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        public new bool Init()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        [HandleProcessCorruptedStateExceptions]
        public void Execute()
        {
            if (!CanExecute)
                return;

            if (!ShouldExecute)
                return;

            //Get the OS Architecture and scan accordingly
            _registryView = RegistryView.Default;

            // A 32-bit process on a 64-bit system sees the 32-bit view through Default under WOW64
            // redirection, as does any process on a 32-bit system, so one pass covers it.
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                for (var i = 0; i < 2; i++)
                {
                    // Pass 0 scans the 32-bit view and pass 1 the 64-bit view, so a program
                    // registered in both views can be reported twice, once per view.
                    _registryView = i == 0 ? RegistryView.Registry32 : RegistryView.Registry64;
                    UninstallSoftware();
                }
            }
            else
            {
                UninstallSoftware();
            }
        }

        public void UninstallSoftware()
        {
            var subKeys = _registry.GetAllSubKeys(RegistryHive.LocalMachine, _uninstallRegPath, _registryView);
            if (subKeys == null)
                return;

            foreach (var subKey in subKeys)
            {
                if (String.IsNullOrEmpty(subKey)) continue;

                // A lower-cased substring test: names such as KB2468871 or ones containing
                // "Service Pack" are skipped, and so is any other name holding the letters kb
                // together, e.g. InkBall.
                if (subKey.ToLower().Contains(@"kb") || subKey.ToLower().Contains(@"service pack")) continue;

                var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _registryView);
                if (baseKey == null)
                    continue;

                // ReadSubTree with ExecuteKey opens the key read-only; a key that no longer exists
                // yields null and is skipped.
                var regPath = baseKey.OpenSubKey(_uninstallRegPath + @"\" + subKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);

                if (regPath == null)
                    continue;

                // The as-cast turns non-string data such as DWORD or binary values into null,
                // which the whitespace check then skips; expandable strings come back with
                // environment variables already expanded.
                var uninstString = regPath.GetValue("UninstallString", null) as string;
                if (String.IsNullOrWhiteSpace(uninstString))
                    continue;

                if (!AbScannerUtils.IsValidFullPath(uninstString))
                    continue;

                // If CheckPath returns null, ?[0] passes null to File.Exists, which returns false,
                // so the entry is reported.
                if (File.Exists(AbScannerUtils.CheckPath(uninstString)?[0])) continue;

                OnEntryFoundEvent(new RenvaToResultItem(RegistryHive.LocalMachine, _uninstallRegPath + @"\" + subKey, uninstString, _registryView, RenvaToTypeEnum.Software, MelvaTroActionEnum.CleanValue, true, "UninstallString"));
            }

        }

        public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
        }

        /// <summary>
        /// Falls back to "Software Paths" while Name is unset or whitespace.
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(_name) ? @"Software Paths" : _name;
        }
    }
}
