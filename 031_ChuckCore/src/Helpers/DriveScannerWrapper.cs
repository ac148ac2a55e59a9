/*
 * Answers file and directory lookups for given drives, either from a DriveScanner index database
 * or directly from the filesystem, and can build that index for a list of drives. ScanDrives
 * raises ScanStarted, indexes the distinct drive letters, and raises ScanFinished on every exit
 * path. Query methods connect lazily to an existing database through ConnectToDatabaseIfNeeded and
 * normalise paths through RemoveGoingToParentDir and DirectoryExists. GetAllFilesInDirectory picks
 * a strategy per call: a single-file existence check, a plain directory listing, a time-limited
 * FileFinder search whose budget comes from the shared record of recent slow database queries, or
 * a database query. Built with useDatabase false, the inner scanner is null and every lookup uses
 * the filesystem or returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AbDriveScan;
using System.IO;
using System.Text.RegularExpressions;
using ChuckCore.Model;
using ChuckCore.Helpers;
using ChuckCore.Perform;
using NorneZa;
using AbDriveScan.EventArgs;

namespace ChuckCore.Helpers
{
	internal class DriveScannerWrapper : IDriveScanner, IDisposable
	{
		private bool _abort;
		/// <summary>
		/// Static, so shared by all instances and locked on itself; holds the millisecond durations
		/// of database queries slower than 50 ms, capped at 11 entries by dropping the oldest
		/// first.
		/// </summary>
		private static readonly Queue<double> LastDatabaseQueryDurations = new Queue<double>();

		#region IDriveScanner Members

		/// <summary>
		/// Null when the wrapper was built with useDatabase false; every method checks for that
		/// before using it.
		/// </summary>
		private readonly DriveScanner _driveScanner;
		private bool _connectedToDatabase;
		/// <summary>
		/// Set only by ConnectToDatabaseIfNeeded; it stays false after a failed connection, so the
		/// next query tries again.
		/// </summary>
		private bool isConnected = false;
		/// <summary>
		/// Lowercase names and app-data paths; GetAllFilesInDirectory treats any directory whose
		/// lowercased path contains one of them as special and keeps it away from the shortcut
		/// lookups.
		/// </summary>
		private static string[] specialFolders = GetSpectialFoldersArray();

		public event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;

		/// <summary>
		/// Forwards progress events from the inner scanner, which the constructor subscribes only
		/// when a scanner exists.
		/// </summary>
		private void InvokeNumberOfFilesScannedChanged(CreatingDatabaseEventArgs obj)
		{
			if (NumberOfFilesScannedChanged != null)
				NumberOfFilesScannedChanged.Invoke(obj);
		}

		public event EventHandler<System.EventArgs> ScanStarted;
		public event EventHandler<System.EventArgs> ScanFinished;

		/// <summary>
		/// Handlers receive null EventArgs unless an argument is passed, and neither raise helper
		/// passes one.
		/// </summary>
		private void InvokeScanFinished(System.EventArgs e = null)
		{
			var handler = ScanFinished;
			if (handler != null) handler(this, e);
		}

		private void InvokeScanStarted(System.EventArgs e = null)
		{
			var handler = ScanStarted;
			if (handler != null) handler(this, e);
		}

        private static string[] GetSpectialFoldersArray()
		{
			var res = new List<string>
				          {
					          "windows",
					          "microsoft",
							  "cookies",
					          "history",
					          "recent"
				          };

			res.AddRange(GetCachedDirsList());

			return res.ToArray();
		}

		/// <summary>
		/// Expands the three app-data placeholders through FilePathHelper and lowercases the
		/// results so they can be compared with lowercased paths.
		/// </summary>
		private static IEnumerable<string> GetCachedDirsList()
		{
			var res = FilePathHelper.ReplacePathPlaceholders("%appdata%", 0);
			res.AddRange(FilePathHelper.ReplacePathPlaceholders("%localappdata%", 0));
			res.AddRange(FilePathHelper.ReplacePathPlaceholders("%locallowappdata%", 0));
			return res.Select(element => element.ToLowerInvariant()).ToList();
		}
        private string _windirPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows);

		private readonly object _syncLock = new object(); 
		/// <summary>
		/// The inner scanner and its event subscription exist only when useDatabase is true;
		/// useRamDatabase is passed straight to DriveScanner.
		/// </summary>
		internal DriveScannerWrapper(ErrorHandler logger, bool useRamDatabase = false, bool useDatabase = true)
		{
			_abort = false;
			if (useDatabase)
			{
				_driveScanner = new DriveScanner(logger, GlobalVariables.ApplicationName, useRamDatabase);
				_driveScanner.NumberOfFilesScannedChanged += InvokeNumberOfFilesScannedChanged;
			}
		}

		/// <summary>
		/// ScanStarted always fires first; ScanFinished fires once, through the early return for an
		/// empty list or through the finally block, even when the scan throws or no scanner exists.
		/// </summary>
		public void ScanDrives(List<DiskState> drives)
		{
			InvokeScanStarted();

			if (drives.Count == 0)
			{
				InvokeScanFinished();
				return;
			}

			try
			{
				if (_driveScanner != null)
				{
					// Reduces the drives to letter strings without duplicates in first-seen order,
					// e.g. C, D, C becomes "C", "D".
					var scanDrives = new string[drives.Count];
					for (int i = 0; i < drives.Count; i++)
					{
						scanDrives[i] = drives[i].DriveLetter.ToString();
					}
					var newScanDrives = new List<string>();
					foreach (string scanDrive in scanDrives)
					{
						if (!(newScanDrives.Contains(scanDrive)))
						{
							newScanDrives.Add(scanDrive);	
						}
					}

					if (ActionPerformer.Log != null)
					{
						// Joins the letters with ", ", e.g. "Starting drive Scanner for C, D.".
						var strbuilder = new StringBuilder();
						var first = true;
						foreach (var drive in newScanDrives)
						{
							if (first)
							{
								first = false;	
							}
							else
							{
								strbuilder.Append(", ");
							}
							strbuilder.Append(drive);
						}
						ActionPerformer.Log.LogInfo("Starting drive Scanner for " + strbuilder + ".");
					}
					_driveScanner.CreateIndex(newScanDrives.ToArray(), ActionPerformer.Log);


				}
			}
			catch (Exception e)
			{
				// The exception is logged to both logs and then rethrown, so callers still see the
				// failure after ScanFinished has fired.
				AbLog.Log.Error("Error during scan drives", e);
				if (ActionPerformer.Log != null) ActionPerformer.Log.LogException("Error while scanning drives", e);
				throw e;
			}
			finally
			{
				InvokeScanFinished();
			}
		}

		public IEnumerable<string> GetScannedDirectories()
		{
			ConnectToDatabaseIfNeeded();
			// Entries with empty paths are dropped; without a scanner the result is an empty list.
			var dirs = _driveScanner == null ? new List<Info>() : _driveScanner.GetDirectories();
			return dirs.Where(info => !string.IsNullOrEmpty(info.Path)).Select(info => info.Path).ToList();
		}
		public IEnumerable<string> GetAllFilesInDirectory(char driveLetter, string pathOfDir)
		{
			ConnectToDatabaseIfNeeded();
			// The letter and path are joined without a separator, so pathOfDir is expected to
			// begin with a backslash: 'C' and "\\temp" give "C:\\temp".
			var dir = driveLetter + ":" + pathOfDir;

			if (_driveScanner != null)
				return _driveScanner.GetFilesPaths("*", dir, false);

			return new List<string>();
		}

		/// <summary>
		/// The connection is attempted only while isConnected is false, and the lock serialises the
		/// attempts.
		/// </summary>
		private void ConnectToDatabaseIfNeeded()
		{
			if (!isConnected)
			{
				lock (_syncLock)
				{
					if (_driveScanner != null)
					{
						isConnected = _driveScanner.ConnectToExistingDatabase();
					}
				}
			}
		}

		public IEnumerable<string> GetScannedDirectories(char driveLetter, string pathOfDir)
		{
			ConnectToDatabaseIfNeeded();
			// A drive prefix is recognised only when the lowercased path is longer than 3
			// characters with ':' at index 1; a prefix for another drive yields an empty list.
			pathOfDir = pathOfDir.ToLowerInvariant();
			var pathContainsSpecifiedDriveLetter = pathOfDir.Length > 3 && pathOfDir[1] == ':';

			// Special Case that should not occur
			if (pathContainsSpecifiedDriveLetter)
			{
				if (pathOfDir[0] != char.ToLowerInvariant(driveLetter))
				{
					return new List<string>();
				}
				
			}
			// Paths without a prefix get the given letter: 'C' with "\\temp" or with "temp" both
			// give "C:\\temp".
			var dirForSearch = pathContainsSpecifiedDriveLetter ? pathOfDir : driveLetter + (pathOfDir.StartsWith("\\") ? ":" : ":\\") + pathOfDir;

			dirForSearch = RemoveGoingToParentDir(dirForSearch);
			// A path without '*' is checked only for existence and returned as its full name, so
			// no search or database query runs.
			if(!dirForSearch.Contains("*"))
			{
				var dir = new DirectoryInfo(dirForSearch);
				return dir.Exists ? new List<string>(){dir.FullName} : new List<string>();
			}
			if (!DirectoryExists(dirForSearch))
			{
				return new List<string>();
			}
			try
			{
				// A wildcard path whose fixed part exists is searched on disk when no scanner
				// exists and in the index otherwise; a PathTooLongException falls back to the
				// index, or to an empty list without a scanner.
				var dirs = _driveScanner == null ? SearchForDirsDirectlyOnTheFilesystem(dirForSearch) : _driveScanner.GetDirectories(dirForSearch);
				return dirs.Select(info => info.Path).ToList();
			}
			catch (PathTooLongException)
			{
				if(_driveScanner == null)
				{
					return new List<string>();
				}
				var dirs = _driveScanner.GetDirectories(dirForSearch);
				return dirs.Select(info => info.Path).ToList();
			}
			
		}

		/// <summary>
		/// Lists the distinct folders of the files FileFinder finds, using the same 10000 budget
		/// that GetAllFilesInDirectory uses without a database, so folders holding no matching
		/// files never appear.
		/// </summary>
		private List<Info> SearchForDirsDirectlyOnTheFilesystem(string directory)
		{
			var start = DateTime.Now;
			var ff = new FileFinder(10000);
			IEnumerable<FileInfo> res = ff.FindFiles(directory, "*");
			var duration = DateTime.Now - start;
			var paths = res.Select(element => element.DirectoryName);
			var result = new List<Info>();
			foreach (var path in paths)
			{
				try
				{
					if (!result.Any(e => e.Path.Equals(path)))
					{
						result.Add(new Info() { EntryType = EntryType.Directory, Path = path });
					}
				}
				catch (Exception e)
				{
					ActionPerformer.Log.LogInfo("Error extracting files directory name:", e);
				}
			}

			return result;
		}

		/// <summary>
		/// Null or empty arguments throw ArgumentException, which the outer catch logs and rethrows
		/// like any other failure.
		/// </summary>
		public IEnumerable<string> GetAllFilesInDirectory(char driveLetter, string pathOfDir, string fileRegex)
		{
			try
			{
				if (string.IsNullOrEmpty(pathOfDir)) throw new ArgumentException("Parameter pathOfDir is null or empty");
				if (string.IsNullOrEmpty(fileRegex)) throw new ArgumentException("Parameter fileRegex is null or empty");

				// Normalises to lowercase and backslashes and collapses "..", so later comparisons
				// and cache-free checks work on one form.
				pathOfDir = pathOfDir.ToLowerInvariant();
				pathOfDir = pathOfDir.Replace("/", "\\");
				pathOfDir = RemoveGoingToParentDir(pathOfDir);

				string dir;

				// A path already prefixed with the same drive (case-insensitive) is used as is; a
				// relative path gets the letter and a leading backslash ('D' and "temp" give
				// "D:\\temp"); a path naming another drive yields an empty list.
				if (pathOfDir.Length > 1 && pathOfDir[1] == ':' && pathOfDir.StartsWith(driveLetter.ToString().ToLowerInvariant()))
				{
					dir = pathOfDir;
				}
				else if (pathOfDir.Length > 1 && pathOfDir[1] != ':' || pathOfDir.Length == 1)
				{
					dir = driveLetter + ":" + (pathOfDir.StartsWith("\\") ? pathOfDir : "\\" + pathOfDir);
				}
				else
				{
					return new List<string>();
				}
				var lowerCaseDir = dir.ToLowerInvariant();

				// A directory is special if it contains '$', ends in a wildcard (optionally
				// followed by backslashes) or contains any specialFolders entry.
				var specialDir = dir.Contains("$") || dir.EndsWith("*") || dir.EndsWith("*\\") || dir.EndsWith("*\\\\") || specialFolders.Any(lowerCaseDir.Contains);
				var useDatabase = _driveScanner != null;

				// With a database, an ordinary directory and a literal file name need only an
				// existence check of that one file: "d:\\temp" with "a.txt" returns
				// ["d:\\temp\\a.txt"] or an empty list.
				if (!specialDir && useDatabase && !PathContainsPlaceholder(dir) && !PathContainsPlaceholder(fileRegex))
				{
					if (dir.EndsWith("\\"))
					{
						dir = dir.Substring(0, dir.Length - 1);
					}
					var filePath = Path.Combine(dir, fileRegex);

					try
					{
						var f = new FileInfo(filePath);
						var result = new List<string>();
						if (f.Exists)
							result.Add(filePath);

						return result;
					}
					catch (Exception ee)
					{
						throw ee;
					}
				}


				// With a literal directory but a wildcard file name, listing that one directory is
				// enough.
				if (!specialDir && useDatabase && !PathContainsPlaceholder(dir))
				{
					// -> directory does not have to be scanned, because it is faster to find the files directly on the filesystem
					var dirInfo = new DirectoryInfo(dir);
					var result = new List<string>();
					return dirInfo.Exists ? GetAllMatchingFilesInDirectory(dirInfo, fileRegex) : result;
				}


				// The time budget is the average of the recorded slow queries, 100 ms when none
				// exist; e.g. 80 and 120 give 100.
				double medianDuration = 100;
				lock (LastDatabaseQueryDurations)
				{
					if (LastDatabaseQueryDurations.Count > 0)
					{
						medianDuration = LastDatabaseQueryDurations.Sum() / LastDatabaseQueryDurations.Count;
					}
				}

				// Without a database the search always runs on disk with a budget of 10000 and its
				// result is returned even on timeout; with one it runs only for non-special
				// directories longer than 5 characters, and a timeout falls through to the index.
				if ((!specialDir || !useDatabase) && (dir.Length > 5 || !useDatabase))
				{
					// search directly
					if (!useDatabase)
					{
						medianDuration = 10000;
					}
					var start = DateTime.Now;
					var ff = new FileFinder((long)medianDuration);
					IEnumerable<FileInfo> res = ff.FindFiles(dir, fileRegex);
					if (!ff.TimeoutReached || !useDatabase)
					{
						var duration = DateTime.Now - start;

						return res.Select(element => element.FullName).ToList();
					}
				}

				// Only calls with a scanner get here, because every call without one returned in
				// the direct-search branch; a missing fixed directory prefix skips the query.
				ConnectToDatabaseIfNeeded();
				var start2 = DateTime.Now;
				var pathList = DirectoryExists(dir) ? _driveScanner.GetFilesPaths(fileRegex, dir, false) : new List<string>();
				var duration2 = DateTime.Now - start2;
				lock (LastDatabaseQueryDurations)
				{
					// Only queries slower than 50 ms are recorded, which raises the budget for
					// later direct searches.
					if (duration2.TotalMilliseconds > 50)
					{
						if (LastDatabaseQueryDurations.Count > 10)
							LastDatabaseQueryDurations.Dequeue();
						LastDatabaseQueryDurations.Enqueue(duration2.TotalMilliseconds);
					}
				}
				return pathList;
			}
			catch (Exception e)
			{
				ActionPerformer.Log.LogException("Error while scanning for files in directory", e);
				throw e;
			}
		}

		/// <summary>
		/// Treats '%' like '*' and checks the folder up to the last backslash before the first
		/// wildcard: "c:\\temp\\ab*\\x" checks "c:\\temp\\"; a wildcard prefix without a backslash
		/// counts as existing.
		/// </summary>
		private bool DirectoryExists(string directory)
		{
			if (directory.Equals("*"))
				return true;

			directory = directory.Replace("%", "*");

			var dirParts = directory.Split(new []{'*'});


			if (dirParts.Length == 0)
			{
				return true;
			}


			var dirPart = dirParts[0].Replace("/", "\\");


			if (!dirPart.Contains('\\'))
			{
				return true;
			}

			return Directory.Exists(dirPart.Substring(0, dirPart.LastIndexOf('\\') + 1));
		}

		/// <summary>
		/// Collapses "\\name\\..\\" to "\\" in one regex pass, e.g. "c:\\a\\b\\..\\c" becomes
		/// "c:\\a\\c"; a ".." not followed by a backslash is left as is.
		/// </summary>
		private string RemoveGoingToParentDir(string pathOfDir)
		{
			if (string.IsNullOrEmpty(pathOfDir))
				return pathOfDir;
			if (!pathOfDir.Contains(".."))
				return pathOfDir;
			var filter = new Regex("\\\\[^\\\\]+\\\\\\.\\.\\\\");
			return filter.Replace(pathOfDir, "\\");
		}

		/// <summary>
		/// Turns the wildcard into an anchored, case-insensitive regex with '\\' and '.' escaped
		/// and '*' or '%' meaning any run: "*.log" becomes "^.*\\.log$". Errors while listing give
		/// an empty list.
		/// </summary>
		private IEnumerable<string> GetAllMatchingFilesInDirectory(DirectoryInfo di, string fileRegex)
		{
			var regex = new Regex("^" + fileRegex.Replace("\\", "\\\\").Replace(".", "\\.").Replace("*", ".*").Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
			var result = new List<string>();
			try
			{
				result = di.GetFiles().Where(fi => regex.IsMatch(fi.Name)).Select(fi => fi.FullName).ToList();
			}
			catch (Exception)
			{}
			return result ?? new List<string>();
		}

		/// <summary>
		/// '*', '%' and '$' mark a path as containing placeholders; null or empty never does.
		/// </summary>
		private bool PathContainsPlaceholder(string path)
		{
			if (string.IsNullOrEmpty(path))
				return false;
			return path.Contains("*") || path.Contains("%") || path.Contains("$");
		}
		#endregion

		public void DiscardResults()
		{
			if (_driveScanner != null)
				_driveScanner.DiscardResults(); 
		}

		/// <summary>
		/// Sets the flag and forwards the abort to the inner scanner when one exists.
		/// </summary>
		public void Abort()
		{
			_abort = true;
			if (_driveScanner != null)
				_driveScanner.Abort();
		}

		public void Dispose()
		{
		}

		
	}
}
