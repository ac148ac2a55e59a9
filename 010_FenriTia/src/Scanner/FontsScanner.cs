/*
 * Reports fonts registered under the machine-wide Fonts registry key whose files cannot be found.
 * The constructor derives Windows, Fonts and Program Files folder paths from the System folder
 * path. Execute reads each value of the key, resolves its data against the Fonts folder and raises
 * OnEntryFound with a RenvaToResultItem whenever no file exists there. Execute does nothing unless
 * the OS is Windows NT based and ShouldExecute is true, and Init and CleanUp only report
 * CanExecute.
 */
#region

using System;
using System.IO;
using FenriTia.Events;
using FenriTia.Interfaces;
using Microsoft.Win32;
using ZenvaViaWrapper;

#endregion

namespace FenriTia.Scanner
{
    public class FontsScanner : ScannerBase, IScanner
	{
		#region Fields

		/// <summary>
		/// Path under HKEY_LOCAL_MACHINE, opened by Execute and passed into every result item
		/// alongside the flagged value name.
		/// </summary>
		private const string FontRegPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts";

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
                // OnShouldExecuteChanged starts as an empty delegate, so raising it with no
                // subscribers cannot throw a null reference, and that includes raising it from the
                // constructor.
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
		public FontsScanner()
		{
			// True only on Windows NT based platforms, and this value gates Init, Execute and
			// CleanUp.
			_canExecute = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // Set through the property, so construction already raises the ShouldExecute
            // notification and OnShouldExecuteChanged.
            ShouldExecute = true;

		    _system32Directory = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper(), Path.DirectorySeparatorChar);
            _userProgramsDirectory = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper(), Path.DirectorySeparatorChar);

            // Example: System folder C:\Windows\system32 gives C:\WINDOWS\SYSTEM32\, so this
            // yields C:\WINDOWS\ and the Fonts folder C:\WINDOWS\FONTS\. If the path has no
            // SYSTEM32, IndexOf returns -1 and Substring throws, so the constructor fails.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf("SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + "FONTS\\";
            // Continuing the example, the text before WINDOWS is C:\, giving C:\PROGRAM FILES\. A
            // Windows folder without WINDOWS in its name makes Substring throw here.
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
		/// Searches in Registry for registered fonts whose files no longer exist.
		/// </summary>
		public void Execute()
		{
			if (!CanExecute )
				return;

            if (!ShouldExecute)
                return;

		    // A missing key returns null, and the scan then reports nothing.
		    RegistryKey fontKey = Registry.LocalMachine.OpenSubKey(FontRegPath);
            
            if (fontKey != null)
            {
                string[] valueNames = fontKey.GetValueNames();

                foreach (string value in valueNames)
                {
                    try
                    {
                        // The value data is taken as a file name. Path.Combine returns it
                        // unchanged when it is already rooted, so arial.ttf is checked as
                        // C:\WINDOWS\FONTS\arial.ttf, while a full path is checked as given.
                        string fontFileName = (string)fontKey.GetValue(value);

                        //Check if the font exists in the fonts directory
                        if (!File.Exists(Path.Combine(_fontsDirectory, fontFileName)))
                        {
                            // The value data is passed as the item's path and the registry value
                            // name as the last argument.
                            OnEntryFound(new RenvaToResultItem(RegistryHive.LocalMachine, FontRegPath, fontFileName, RegistryView.Default, RenvaToTypeEnum.Fonts, MelvaTroActionEnum.CleanValue, true, value));
                        }
                    }
                    catch { }
                    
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
            return "Fonts";
        }


		#endregion
	}
}
