/*
 * Reports entries of the current user's Explorer UserAssist history whose program paths no longer
 * exist. Execute checks CanExecute and ShouldExecute, then RunHistoryScan walks two levels of
 * subkeys through the ZenvaVia registry wrapper. It reads the values of each child named Count,
 * transforms each one with AbScannerUtils.Rot13, and raises OnEntryFound for valid paths that are
 * missing on disk. The constructor sets the flag fields directly, so no change notifications fire
 * during construction.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using FenriTia.Events;
using FenriTia.Interfaces;
using Microsoft.Win32;
using ZenvaViaWrapper;

#endregion

namespace FenriTia.Scanner
{
    public class HistoryStartScanner : ScannerBase, IScanner
	{
		#region Fields

        //whether the scanner can run or not
		private readonly bool _canExecute;

	    private bool _shouldExecute;
	    private string _name;

        /// <summary>
        /// This one registry wrapper serves every subkey and value listing in RunHistoryScan.
        /// </summary>
        private ZenvaVia _registry = new ZenvaVia();

		#endregion		



		#region Events

        public event EntryFoundEvent OnEntryFound = delegate { };
		public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

		#endregion

		#region Properties

	    public string Name
	    {
	        get { return _name;
	        }
	        set
	        {
	            _name = value;
                NotifyPropertyChanged("Name");
	        }
	    }


	    /// <summary>
		/// Determines whether the scanner will be executed or not
		/// </summary>
		public bool ShouldExecute
		{
			get { return _shouldExecute; }

			set
			{
				_shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChanged();
			}
		}

        /// <summary>
        /// If the scan can execute or not.
        /// </summary>
		public bool CanExecute
		{
		    get { return _canExecute;
		    }
		}

		#endregion

		#region Constructors

        /// <summary>
        /// Default constructor
		/// </summary>
		public HistoryStartScanner()
		{
            // Assigning the field rather than the property skips NotifyPropertyChanged and
            // OnShouldExecuteChanged.
            _shouldExecute = true;
            _canExecute = true;
        }

		#endregion

		#region Public Methods

        public bool Init()
		{
			//Check if this can run
			if (!CanExecute)
				return false;

			return true;
		}

        /// <summary>
        /// Searches the program start history in Registry for programs which no longer exist.
        /// </summary>
        public void Execute()
        {
            if (!CanExecute)
                return;


            if (!ShouldExecute)
                return;

            RunHistoryScan();
        }

        private void RunHistoryScan()
        {
            // Top level of the walk. Each returned name is appended to the same base path to list
            // that key's children.
            List<String> keys = _registry.GetAllSubKeys(RegistryHive.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist", RegistryView.Default);

            foreach (string key in keys)
            {
                List<String> subKeys = _registry.GetAllSubKeys(RegistryHive.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist\\" + key, RegistryView.Default);

                foreach (string subKey in subKeys)
                {
                    // The == comparison is ordinal and case-sensitive, so a child named count or
                    // COUNT is not read.
                    if (subKey == "Count")
                    {
                        List<string> values = _registry.GetAllValues(RegistryHive.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist\\" + key + "\\" + subKey, RegistryView.Default);
                        foreach (string value in values)
                        {
                            // Each string from GetAllValues goes through AbScannerUtils.Rot13
                            // before the path check, and both the validity test and File.Exists
                            // use the transformed text.
                            string cValue = AbScannerUtils.Rot13(value);
                            if (AbScannerUtils.IsValidFullPath(cValue))
                            {
                                // The item stores the untransformed registry string rather than
                                // cValue, along with the full path of the Count key, so it names
                                // the entry as it appears in the registry.
                                if (!File.Exists(cValue))
                                    OnEntryFound(new RenvaToResultItem(RegistryHive.CurrentUser, "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\UserAssist\\" + key + "\\" + subKey, value, RegistryView.Default, RenvaToTypeEnum.HistoryStart, MelvaTroActionEnum.CleanValue, true, value));
                            }
                        }
                    }
                }
            }
        }

        public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
        }

		#endregion

		#region Internal Methods

        public override string ToString()
        {
            // A null, empty or whitespace Name falls back to the fixed display text.
            if (!string.IsNullOrWhiteSpace(_name))
                return _name;
            return "Startup History";
        }


		#endregion
	}
}
