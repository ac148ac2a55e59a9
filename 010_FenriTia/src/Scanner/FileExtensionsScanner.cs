/*
 * Execute lists the top-level ClassesRoot subkeys whose names start with a dot and passes each one
 * to FileExtensionsPath, which reports findings through OnEntryFound. The view for the current
 * pass is stored in _registryView. FileExtensionsPath and KeyIsEmpty both read it, so they follow
 * whichever pass Execute is running. A 64-bit process on a 64-bit OS gets a Registry32 pass and
 * then a Registry64 pass; any other setup gets one Default pass.
 */
using System.IO;
using System.Linq;
using ZenvaViaWrapper;
using FenriTia.Interfaces;
using Microsoft.Win32;
using System.Collections.Generic;
using System;
using FenriTia.Events;
using System.Collections.Concurrent;
using System.Security.AccessControl;

namespace FenriTia.Scanner
{
	/// <summary>
	/// Reports extension keys in ClassesRoot that have no subkeys and no values. Also reports keys
	/// whose shell\open\command default value does not point to an existing file.
	/// </summary>
	public class FileExtensionsScanner : ScannerBase, IScanner
	{
		#region Private Fields

        private const string Clsid = @"CLSID";
		private const string ShellOpen = @"shell\open\command";

        private bool _shouldExecute;
        private RegistryView _registryView;
        private readonly bool _canExecute;
        private readonly ZenvaVia _registry = new ZenvaVia();

        #endregion Private Fields

        #region Public Constructors
        public FileExtensionsScanner()
        {
            _canExecute = true;
            ShouldExecute = true;
        }

        #endregion Public Constructors
        
        #region Public Events

        public event EntryFoundEvent OnEntryFound = presenter => { };

        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = () => { };

        public event ScanProgressEvent OnScanProgress = progressEventArgs => { };

        public bool Init()
        {
            if (!CanExecute)
            {
                return false;
            }

            return true;
        }

        public void Execute()
        {
            // Default is the view the single-pass branch uses.
            _registryView = RegistryView.Default;
            if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
            {
                for (int i = 0; i < 2; i++)
                {
                    _registryView = (i == 0 ? RegistryView.Registry32 : RegistryView.Registry64);
                    // The empty path lists every top-level ClassesRoot subkey, and only the
                    // dot-prefixed extension keys among them are examined.
                    List<string> wholeRegistry = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, "", _registryView);
                    foreach (var key in wholeRegistry.Where(key => key.StartsWith(@".")))
                    {
                        FileExtensionsPath(key);
                    }
                }
            }
            else
            {
                List<string> wholeRegistry = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, "", _registryView);
                foreach(var key in wholeRegistry.Where(key => key.StartsWith(@".")))
                {
                    FileExtensionsPath(key);
                }
            }
        }
        
		public bool CleanUp()
		{
			if (!CanExecute)
			{
				return false;
			}


			return true;
		}

		/// <summary>
		/// The method is public and checks for the dot itself, so a name without one skips the
		/// empty-key test and goes straight to the command check. An empty key is reported as
		/// CleanKey, and its command is not examined.
		/// </summary>
		public void FileExtensionsPath(string currentKey)
		{
			if (currentKey.StartsWith(".") && KeyIsEmpty(currentKey))
			{
				OnEntryFound(new RenvaToResultItem(RegistryHive.ClassesRoot, currentKey, "", _registryView, RenvaToTypeEnum.FileExtensions, MelvaTroActionEnum.CleanKey));
				return;
			}

			// Opened through the same view that the finding records.
			RegistryKey shellOpen = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, _registryView).OpenSubKey(currentKey + @"\shell\open\command");
			if (shellOpen != null)
			{
				string commandValue = shellOpen.GetValue("") as string;
				// Values of four characters or fewer are skipped. Anything longer has its executable
				// path taken out of the command line and tested with File.Exists.
				if (!string.IsNullOrWhiteSpace(commandValue) && commandValue.Length > 4 && !CommandTargetExists(commandValue))
				{
					OnEntryFound(new RenvaToResultItem(RegistryHive.ClassesRoot, currentKey + @"\shell\open\command", commandValue, _registryView, RenvaToTypeEnum.FileExtensions, MelvaTroActionEnum.CleanValue, true, "Default"));
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A key counts as empty only when it has neither subkeys nor values. Both lookups use the
		/// same view that the report records.
		/// </summary>
		private bool KeyIsEmpty(string currentKey)
		{
			return !(_registry.GetAllSubKeys(RegistryHive.ClassesRoot, currentKey, _registryView).Any() 
                || _registry.GetAllValues(RegistryHive.ClassesRoot, currentKey, _registryView).Any());
		}

		/// <summary>
		/// Example: C:\Program Files\App\app.exe %1 tries C:\Program and then C:\Program
		/// Files\App\app.exe, returning true at the first prefix that exists; the whole string is
		/// tested last. A quoted command is judged only by the text between its first two quotes,
		/// and an empty pair fails because end must be greater than 1.
		/// </summary>
		private static bool CommandTargetExists(string command)
		{
			string expanded = Environment.ExpandEnvironmentVariables(command).Trim();
			if (expanded.StartsWith("\""))
			{
				int end = expanded.IndexOf('"', 1);
				return end > 1 && File.Exists(expanded.Substring(1, end - 1));
			}
			for (int i = expanded.IndexOf(' '); i > 0; i = expanded.IndexOf(' ', i + 1))
			{
				if (File.Exists(expanded.Substring(0, i)))
				{
					return true;
				}
			}
			return File.Exists(expanded);
		}

		#endregion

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

        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "File Extensions";
        }

        public bool CanExecute
        {
            get { return _canExecute; }
        }
    }
}
