/*
 * Looks for COM registrations that point to things that no longer exist and reports each one
 * through OnEntryFound. Execute walks every CLSID under LocalMachine SOFTWARE\Classes and checks
 * three things for each: its InProcServer32 file, its TypeLib reference and its AppID reference.
 * It then walks the Interface keys under ClassesRoot for TypeLib references that point nowhere,
 * and passes the TypeLib keys to TypePaths. The helpers all read the registry view from the shared
 * _currentView field, which Execute sets before each pass. The file checks use directory strings
 * that the constructor builds once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using ZenvaViaWrapper;
using FenriTia.Interfaces;
using FenriTia.Events;
using System.Collections.Concurrent;
using System.Security.AccessControl;

namespace FenriTia.Scanner
{
    /// <summary>
    /// Init and CleanUp only report CanExecute, which the constructor fixes at true, so all the
    /// work happens in Execute.
    /// </summary>
    public class ClassesScanner : ScannerBase, IScanner
    {
        #region Private Fields

        /// <summary>
        /// Relative to LocalMachine. Execute writes the same prefix out as a literal when it builds
        /// each CLSID key path, so the two must change together.
        /// </summary>
        private const string Clsid = "SOFTWARE\\Classes\\CLSID";
        private const string InProcServer32 = "InProcServer32";
        /// <summary>
        /// Used as the name of the per-CLSID subkey, as the ClassesRoot root that Execute
        /// enumerates, and as the subkey name InterfacePaths looks for.
        /// </summary>
        private const string TypeLib = "TypeLib";
        /// <summary>
        /// Also serves as the ClassesRoot root key under which AppIdPaths looks up a referenced
        /// AppID.
        /// </summary>
        private const string AppId = "AppID";
        private const string Interface = "Interface";

        private readonly ZenvaVia _registry = new ZenvaVia();
        /// <summary>
        /// Holds the view for the current pass and is shared by every helper. It is Default until
        /// Execute switches it to Registry32 and then Registry64, and afterwards it keeps the last
        /// view used.
        /// </summary>
        private RegistryView _currentView;

        #endregion Private Fields

        #region Public Constructors

        public ClassesScanner()
		{
            _canExecute = true;
            ShouldExecute = true;
			// The value is upper-cased and ends in a separator, for example C:\WINDOWS\SYSTEM32\.
			// TestSystemPaths also returns upper case, so the StartsWith and Substring calls in
			// InProcServer32ServerPath line up with it.
			_system32Directory = Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + Path.DirectorySeparatorChar;
            _userProgramsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Programs).ToUpper() + Path.DirectorySeparatorChar;
            // Cuts the path at SYSTEM32, so C:\WINDOWS\SYSTEM32\ gives C:\WINDOWS\. If the system
            // path contains no SYSTEM32, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException, so the constructor fails.
            _windowsDirectory = _system32Directory.Substring(0, _system32Directory.IndexOf("SYSTEM32", StringComparison.InvariantCultureIgnoreCase));
            _fontsDirectory = _windowsDirectory + "FONTS\\";
            // Cuts at WINDOWS and appends PROGRAM FILES, so C:\WINDOWS\ gives C:\PROGRAM FILES\.
            // TestSystemPaths substitutes this for %PROGRAMFILES%.
            _programsDirectory = _windowsDirectory.Substring(0, _windowsDirectory.IndexOf("WINDOWS", StringComparison.InvariantCultureIgnoreCase)) + "PROGRAM FILES\\";
            _currentView = RegistryView.Default;
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// The events start with no-op handlers, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event EntryFoundEvent OnEntryFound = presenter => { };

        public event ShouldExecuteChangedEvent OnShouldExecuteChanged = () => { };

        public event ScanProgressEvent OnScanProgress = progressEventArgs => { };

        #endregion Public Events

        #region Public Properties

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool ShouldExecute
        {
            get { return _shouldExecute; }
            set
            {
                // Every assignment raises PropertyChanged and then OnShouldExecuteChanged,
                // including the one in the constructor and ones that do not change the value.
                _shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChanged();
            }
        }

        public bool CanExecute
        {
            get { return _canExecute; }
        }

        #endregion Public Properties

        #region Public Methods

        public bool Init()
        {
            if (!CanExecute)
            {
                return false;
            }

            return true;
        }

        public bool CleanUp()
        {
            if (!CanExecute)
            {
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            // Falls back to CLSID when no non-blank name has been assigned.
            if (!string.IsNullOrWhiteSpace(_name)) return _name;
            return "CLSID";
        }

        #endregion Public Methods

        #region Private Fields

        private bool _shouldExecute;
        private string _name;
        private readonly bool _canExecute;
		private readonly string _system32Directory;
		private readonly string _userProgramsDirectory;
        private readonly string _windowsDirectory;
        private readonly string _fontsDirectory;
        private readonly string _programsDirectory;

        #endregion Private Fields

        #region Public Methods

        public void Execute()
        {
            if (!CanExecute)
            {
                return;
            }
            if (!ShouldExecute)
            {
                return;
            }

			List<string> keys;
			// Both views are scanned only when the process and the OS are both 64-bit. Otherwise a
			// single pass runs in whatever view _currentView holds, which is Default from the
			// constructor.
			if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
			{
				#region 64-Bit-App on 64-Bit-OS
				// Pass 0 uses Registry32 and pass 1 uses Registry64. The same CLSID can be
				// reported once per view, and each report records the view it was found in.
				for(int i = 0; i < 2; i++)
				{
					switch(i)
					{
						case 0:
							_currentView = RegistryView.Registry32;
							break;
						case 1:
							_currentView = RegistryView.Registry64;
							break;
					}
					// The CLSID names come from LocalMachine, so each child path is rebuilt
					// relative to that hive; the helpers open LocalMachine too.
					keys = _registry.GetAllSubKeys(RegistryHive.LocalMachine, Clsid, _currentView);
					foreach(var clsid in keys)
					{
						var currentKey = @"SOFTWARE\Classes\CLSID\" + clsid;
						InProcServer32ServerPath(currentKey);
						TypeLibPaths(currentKey);
						AppIdPaths(currentKey);
					}

					// Interface and TypeLib are enumerated under ClassesRoot in the current view,
					// and their key paths are built relative to ClassesRoot.
					keys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, Interface, _currentView);
					foreach(var interf in keys)
					{
						var currentKey = @"Interface\" + interf;
						InterfacePaths(currentKey);
					}
					
					keys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, TypeLib, _currentView);
					foreach(var tLib in keys)
					{
						var currentKey = @"TypeLib\" + tLib;
						TypePaths(currentKey);
					}
					
				}
				#endregion
			}
			else
			{
				#region 32-Bit-App OR 32-Bit-OS
				keys = _registry.GetAllSubKeys(RegistryHive.LocalMachine, Clsid, _currentView);
				foreach(var clsid in keys)
				{
					var currentKey = @"SOFTWARE\Classes\CLSID\" + clsid;
					InProcServer32ServerPath(currentKey);
					TypeLibPaths(currentKey);
					AppIdPaths(currentKey);
				}
				keys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, Interface, _currentView);
				foreach(var interf in keys)
				{
					var currentKey = @"Interface\" + interf;
					InterfacePaths(currentKey);
				}
				keys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, TypeLib, _currentView);
				foreach(var tLib in keys)
				{
					var currentKey = @"TypeLib\" + tLib;
					TypePaths(currentKey);
				}
				#endregion
			}
        }

        #endregion Public Methods

		#region Private Methods
        /// <summary>
        /// Reports an interface whose TypeLib subkey names a type library that has no key under
        /// ClassesRoot TypeLib. The Contains test is an exact, case-sensitive match on the subkey
        /// name, so a subkey spelled with different case is not examined.
        /// </summary>
        private void InterfacePaths(string currentKey)
        {
			List<string> subKeys = _registry.GetAllSubKeys(RegistryHive.ClassesRoot, currentKey, _currentView);

			if (subKeys.Contains(TypeLib))
            {
				RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, _currentView);
                RegistryKey registryInstallSubkeys = null;
                registryInstallSubkeys = baseKey.OpenSubKey(currentKey + "\\TypeLib", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                if (registryInstallSubkeys == null)
                {
                    return;
                }
                // A missing or non-string default value gives null, and the interface is skipped.
                var message = registryInstallSubkeys.GetValue("", null) as string;
                if (!string.IsNullOrWhiteSpace(message))
                {
					// Registry.ClassesRoot opens in the process's default view rather than
					// _currentView, so the target library is looked up there.
					RegistryKey topLevelKey = Registry.ClassesRoot.OpenSubKey(@"TypeLib\" + message);
                    if (topLevelKey == null)
                    {
                        // Unlike the CLSID helpers, this result carries an empty value and no
                        // value name.
                        OnEntryFound(new RenvaToResultItem(RegistryHive.ClassesRoot, currentKey + "\\TypeLib", "", _currentView, RenvaToTypeEnum.Classes, MelvaTroActionEnum.CleanValue));
                    }
                }
            }
        }

        private void TypePaths(string currentKey)
        {
        }

        /// <summary>
        /// Reports a CLSID whose InProcServer32 default value points to a file that cannot be
        /// found. Expandable strings go to CheckForFileExisting64bitEnvironmentLocations. Plain
        /// strings are tested only when they resolve to a rooted path, so a bare file name leaves
        /// exists true and is never reported.
        /// </summary>
        private void InProcServer32ServerPath(string currentKey)
        {
			bool isExpandString = false;
			// Starts as true, so any value that cannot be tested counts as present and is not
			// reported.
			bool exists = true;
			string gottenString = string.Empty;

			RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
			RegistryKey registryInstallSubkeys = baseKey.OpenSubKey(currentKey + "\\InProcServer32", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);

			if (registryInstallSubkeys == null)
			{
				return;
			}

			try
			{
				// GetValueKind throws IOException when the key has no default value, and such a
				// CLSID is closed and skipped.
				isExpandString = (registryInstallSubkeys.GetValueKind(string.Empty) == RegistryValueKind.ExpandString);
			}
			catch(IOException)
			{
				registryInstallSubkeys.Close();
				return;
			}

			if(isExpandString)
			{
				// The value is read unexpanded so that the %...% names survive for the
				// alternate-folder retries.
				gottenString = Convert.ToString(registryInstallSubkeys.GetValue(string.Empty, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames));
				gottenString = gottenString.ReplaceQutationMarks();
                exists = CheckForFileExisting64bitEnvironmentLocations(gottenString);
			}
			else
			{
				gottenString = Convert.ToString(registryInstallSubkeys.GetValue(string.Empty, string.Empty));
				gottenString = gottenString.ReplaceQutationMarks();
                // TestSystemPaths is recomputed at each use. It substitutes only %PROGRAMFILES%,
                // %SYSTEM% or %WINDOWS%, and returns any other value upper-cased but otherwise
                // unchanged.
                if (Path.IsPathRooted(TestSystemPaths(gottenString)))
                {
                    exists = File.Exists(TestSystemPaths(gottenString));
                    // In the 32-bit view, system-directory paths resolve to the 32-bit system folder.
                    if (!exists && _currentView == RegistryView.Registry32 && Environment.Is64BitProcess && TestSystemPaths(gottenString).StartsWith(_system32Directory, StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: removing the C:\WINDOWS\SYSTEM32\ prefix from
                        // C:\WINDOWS\SYSTEM32\FOO.DLL leaves FOO.DLL, which is joined to the
                        // SystemX86 folder and tested again.
                        exists = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), TestSystemPaths(gottenString).Substring(_system32Directory.Length)));
                    }
                }
			}

			if (!exists)
			{
				// The reported value is the registry text after ReplaceQutationMarks, not the form
				// TestSystemPaths produced.
				OnEntryFound(new RenvaToResultItem(RegistryHive.LocalMachine, currentKey + "\\InProcServer32", gottenString, _currentView, RenvaToTypeEnum.Classes, MelvaTroActionEnum.CleanValue, true, "Default"));
			}
			registryInstallSubkeys.Close();
        }

        /// <summary>
        /// Checks the file existing64bit environment locations.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        private bool CheckForFileExisting64bitEnvironmentLocations(string path)
        {
			// First tries the path with its own expansion. If that fails, only the first of the
			// six folder variables found in it is swapped, in turn, for its two counterparts.
			// Example: %ProgramFiles%\A\b.dll is retried as %programfiles(x86)%\a\b.dll and then
			// as %programfilesw6432%\a\b.dll. A path that contains none of the six variables
			// counts as existing.
			bool exists = true;
			if(File.Exists(Environment.ExpandEnvironmentVariables(path)))
			{
				return true;
			}

			// Each test lowercases the whole path, so any retried path is entirely lower case.
			// %programfiles% cannot match inside %programfiles(x86)% or %commonprogramfiles%, so
			// the order of these tests does not change which branch runs.
			if(path.ToLowerInvariant().Contains("%programfiles%"))
			{
				// change %programfiles%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfiles%", "%programfiles(x86)%")));
				if(!exists)
				{
					// If a variable is not defined in the process environment,
					// ExpandEnvironmentVariables leaves it as written and the File.Exists test
					// fails.
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfiles%", "%programfilesw6432%")));
				}
				return exists;
			}

			if(path.ToLowerInvariant().Contains("%programfiles(x86)%"))
			{
				// change %ProgramFiles(x86)%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfiles(x86)%", "%programfiles%")));
				if(!exists)
				{
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfiles(x86)%", "%programfilesw6432%")));
				}
				return exists;
			}

			if(path.ToLowerInvariant().Contains("%programfilesw6432%"))
			{
				// change %ProgramFilesW6432%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfilesw6432%", "%programfiles%")));
				if (!exists)
				{
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%programfilesw6432%", "%programfiles(x86)%")));
				}
				return exists;
			}

			if(path.ToLowerInvariant().Contains("%commonprogramfiles%"))
			{
				// change %commonprogramfiles%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfiles%", "%commonprogramfiles(x86)%")));
				if(!exists)
				{
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfiles%", "%commonprogramfilesw6432%")));
				}
				return exists;
			}

			if(path.ToLowerInvariant().Contains("%commonprogramfiles(x86)%"))
			{
				// change %CommonProgramFiles(x86)%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfiles(x86)%", "%commonprogramfiles%")));
				if(!exists)
				{
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfiles(x86)%", "%commonprogramfilesw6432%")));
				}
				return exists;
			}

			if(path.ToLowerInvariant().Contains("%commonprogramfilesw6432%"))
			{
				// change %CommonProgramFilesW6432%
				exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfilesw6432%", "%commonprogramfiles%")));
				if(!exists)
				{
					exists = File.Exists(Environment.ExpandEnvironmentVariables(path.ToLowerInvariant().Replace("%commonprogramfilesw6432%", "%commonprogramfiles(x86)%")));
				}
				return exists;
			}
            
			return true;
        }

        /// <summary>
        /// Reports a CLSID whose TypeLib default value names a library that has no TypeLib key
        /// under ClassesRoot. The lookup goes through Registry.ClassesRoot in the default view,
        /// while the finding records _currentView. CLSIDs without a TypeLib subkey, or with a blank
        /// value, are skipped.
        /// </summary>
        private void TypeLibPaths(string currentKey)
        {
			RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
			RegistryKey registryInstallSubkeys = baseKey.OpenSubKey(currentKey + "\\TypeLib", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            if (registryInstallSubkeys == null)
            {
                return;
            }
            // GetValue returns null when the value is missing, and the as string cast also turns a
            // non-string value into null.
            var message = registryInstallSubkeys.GetValue("") as string;
            if (!string.IsNullOrWhiteSpace(message))
            {
				RegistryKey topLevelKey = Registry.ClassesRoot.OpenSubKey(@"TypeLib\" + message, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                if (topLevelKey == null)
                {
                    OnEntryFound(new RenvaToResultItem(RegistryHive.LocalMachine, currentKey + "\\TypeLib", message, _currentView, RenvaToTypeEnum.Classes, MelvaTroActionEnum.CleanValue, true, "Default"));
                }
            }
        }

        /// <summary>
        /// Performs the same check as TypeLibPaths, but for the AppID reference. Only the AppID
        /// default value is reported, with CleanValue; the CLSID key itself is kept.
        /// </summary>
        private void AppIdPaths(string currentKey)
        {
			RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _currentView);
			RegistryKey registryInstallSubkeys = baseKey.OpenSubKey(currentKey + "\\AppID", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            if (registryInstallSubkeys==null)
            {
                return;
            }
            var message = registryInstallSubkeys.GetValue("") as string;
            if (!string.IsNullOrWhiteSpace(message))
            {
				// Example: the key "SOFTWARE\Classes\CLSID\{c}" with value "{a}" opens
				// "AppID\{a}" under ClassesRoot.
				RegistryKey topLevelKey = Registry.ClassesRoot.OpenSubKey(AppId + "\\" + message, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                if (topLevelKey==null)
                {
                    OnEntryFound(new RenvaToResultItem(RegistryHive.LocalMachine, currentKey + "\\AppID", message, _currentView, RenvaToTypeEnum.Classes, MelvaTroActionEnum.CleanValue, true, "Default"));
                }
            }
        }

        /// <summary>
        /// Upper-cases the path and replaces only the first placeholder found, checked in the order
        /// %PROGRAMFILES%, %SYSTEM%, %WINDOWS%; any second, different placeholder stays as written.
        /// Example: %WINDOWS%\X.DLL becomes C:\WINDOWS\\X.DLL, because _windowsDirectory already
        /// ends in a separator.
        /// </summary>
        private string TestSystemPaths(string path)
        {
            string testPath = path.ToUpper();
			if (testPath.Contains("%"))
			{
				if (testPath.Contains("%PROGRAMFILES%"))
				{
					testPath = testPath.Replace("%PROGRAMFILES%", _programsDirectory);
				}
				else if (testPath.Contains("%SYSTEM%"))
				{
					testPath = testPath.Replace("%SYSTEM%", _system32Directory);
				}
				else if (testPath.Contains("%WINDOWS%"))
				{
					testPath = testPath.Replace("%WINDOWS%", _windowsDirectory);
				}
			}
            return testPath;
        }
		#endregion
    }
}
