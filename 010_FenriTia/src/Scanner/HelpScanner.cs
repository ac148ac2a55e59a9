/*
 * Reports entries in the machine-wide Help and HTML Help registry keys that point to files which
 * no longer exist. Execute checks CanExecute and ShouldExecute, then runs HelpFilesScan on the two
 * keys one after the other. Each scan copies the key's values and joins the value data, as a
 * folder, with the value name, as a file name. It raises OnEntryFound for every valid path with no
 * file. The constructor derives Windows, Fonts and Program Files folder paths from the System
 * folder, and TestSystemPaths uses them to expand placeholders.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using FenriTia.Events;
using FenriTia.Interfaces;
using Microsoft.Win32;
using ZenvaViaWrapper;

#endregion

namespace FenriTia.Scanner
{
    public class HelpScanner : ScannerBase, IScanner
	{

		#region Fields

        //whether the scanner can run or not
		private readonly bool _canExecute;

		private readonly string _system32Directory;
        private readonly string _userProgramsDirectory;
        private readonly string _windowsDirectory;
        private readonly string _fontsDirectory;
        private readonly string _programsDirectory;

        private bool _shouldExecute;
	    private string _name;

		#endregion		



		#region Events

        public event EntryFoundEvent OnEntryFound = delegate { };
		public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this class's own PropertyChanged event. The Name and ShouldExecute setters call
        /// NotifyPropertyChanged instead, so they do not pass through this method.
        /// </summary>
        public void InvokePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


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
                // OnShouldExecuteChanged starts as an empty delegate, so this call is already safe
                // during construction when no one has subscribed.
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

        private readonly ZenvaVia _registry = new ZenvaVia();


		#region Constructors

        /// <summary>
        /// Default constructor
		/// </summary>
		public HelpScanner()
		{
            // CanExecute is fixed to true here, so Init, Execute and CleanUp never stop on it,
            // whatever the platform.
            _canExecute = true;
		    ShouldExecute = true;

		    _system32Directory = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper(), Path.DirectorySeparatorChar);
            _userProgramsDirectory = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper(), Path.DirectorySeparatorChar);

            // Example: C:\Windows\system32 becomes C:\WINDOWS\SYSTEM32\, giving C:\WINDOWS\, then
            // C:\WINDOWS\FONTS\ and C:\PROGRAM FILES\. A System path without SYSTEM32, or a
            // Windows path without WINDOWS, makes Substring throw and construction fail.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf("SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + "FONTS\\";
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf("WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + "PROGRAM FILES\\";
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
		/// Searches in Registry for registered help files which no longer exist.
		/// </summary>
		public void Execute()
		{
			if (!CanExecute )
				return;

            if (!ShouldExecute)
                return;

            // The classic Help key is scanned before the HTML Help key, and each scan reports
            // under its own subkey path.
            HelpFilesScan("SOFTWARE\\Microsoft\\Windows\\Help");
            HelpFilesScan("SOFTWARE\\Microsoft\\Windows\\HTML Help");
        }

        private void HelpFilesScan(string subKey)
        {

            Dictionary<string, object> dict;
            string[] valueNames;

            // The key is disposed when this block ends, so names and data are copied into dict
            // first and the file checks run after it is closed. A missing key ends this scan with
            // no results.
            using (RegistryKey helpKey = Registry.LocalMachine.OpenSubKey(subKey))
            {
                if (helpKey == null)
                    return;

                valueNames = helpKey.GetValueNames();

                // Maps each value name to its data from GetValue. Value names within one registry
                // key are distinct, so ToDictionary meets no duplicate keys.
                dict = valueNames.ToDictionary(name => name, helpKey.GetValue);
            }


            foreach (KeyValuePair<string, object> keyValuePair in dict)
            {
                string fullPath = (string)keyValuePair.Value;

                // Example: data C:\HELP with name foo.chm gives C:\HELP\foo.chm, and data that
                // already ends in a backslash gets no second one.
                if (!fullPath.EndsWith("\\"))
                    fullPath += "\\";

                fullPath += keyValuePair.Key;


                // Only paths accepted by AbScannerUtils.IsValidFullPath are checked on disk; all
                // others are skipped without a report.
                if (AbScannerUtils.IsValidFullPath(fullPath))
                {
                    if (!File.Exists(fullPath))
                    {
                        // Stores the scanned subkey, the built file path and the value name, so
                        // the item points at the value in whichever of the two keys is being
                        // scanned.
                        OnEntryFound(new RenvaToResultItem(RegistryHive.LocalMachine, subKey, fullPath, RegistryView.Default, RenvaToTypeEnum.Help, MelvaTroActionEnum.CleanValue, true, keyValuePair.Key));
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

        private string TestSystemPaths(string path)
        {
            // The whole path is upper-cased first, so the result is upper case. Only the first
            // placeholder found, in the order PROGRAMFILES, SYSTEM, WINDOWS, is replaced, though
            // every occurrence of it is. Example: %system%drivers.hlp becomes
            // C:\WINDOWS\SYSTEM32\DRIVERS.HLP, because the stored folders already end in a
            // separator.
            string p = path.ToUpper();
            if (p.Contains("%"))
            {
                if (p.Contains("%PROGRAMFILES%"))
                {
                    p = p.Replace("%PROGRAMFILES%", _programsDirectory);
                }
                else if (p.Contains("%SYSTEM%"))
                {
                    p = p.Replace("%SYSTEM%", _system32Directory);
                }
                else if (p.Contains("%WINDOWS%"))
                {
                    p = p.Replace("%WINDOWS%", _windowsDirectory);
                }
            }

            return p;
        }

        public override string ToString()
        {
            // A null, empty or whitespace Name falls back to the fixed display text.
            if (!string.IsNullOrWhiteSpace(_name))
                return _name;
            return "Help-Files";
        }


		#endregion
	}
}
