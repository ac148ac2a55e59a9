using System.Collections.Generic;
using System.Linq;
using ChuckCore.Helpers;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Perform.StateFactories
{
    /// <summary>
    /// Finds the directories a directory pattern's paths match on its disks (on every scanned disk
    /// when it names none). Paths may start with a registry value that holds a folder, and hold
    /// placeholders and wildcards.
    /// </summary>
    internal class DirectoryStateFactory : StateFactory<CDirectoryPattern, DirectoryState>
    {
        private readonly List<DiskState> _diskStates;
        private readonly bool _rescanDrives;
        private readonly IDriveScanner _driveScanner;

        public DirectoryStateFactory(CDirectoryPattern pattern, List<DiskState> diskStates, bool rescanDrives, IDriveScanner driveScanner)
            : base(pattern)
        {
            _diskStates = diskStates;
            _rescanDrives = rescanDrives;
            _driveScanner = driveScanner;
        }

        internal override void ExecuteScanForPattern()
        {
            InvokeScanStarted();
            List<DiskState> disks = DisksOf(Pattern, _diskStates);
            if (_rescanDrives)
                _driveScanner.ScanDrives(disks);
            var found = new HashSet<string>();
            foreach (DiskState disk in disks)
                foreach (string directory in ReplacedPaths(Pattern))
                    foreach (string path in _driveScanner.GetScannedDirectories(disk.DriveLetter, directory))
                        if (found.Add(path.ToLowerInvariant()))
                            AddState(new DirectoryState(disk, WithoutDrive(path), Pattern));
            InvokeScanFinished();
        }

        /// <summary>The scanned disks the pattern names, or all of them when it names none.</summary>
        internal static List<DiskState> DisksOf(CDirectoryPattern pattern, List<DiskState> diskStates)
        {
            if (diskStates == null)
                return new List<DiskState>();
            return pattern.Disks.Count == 0 ? diskStates : diskStates.Where(disk => pattern.Disks.Contains(disk.DiskPattern)).ToList();
        }

        /// <summary>The pattern's paths with registry parts read and placeholders expanded.</summary>
        internal static IEnumerable<string> ReplacedPaths(CDirectoryPattern pattern)
        {
            if (pattern.DirectoryRegexes == null)
                yield break;
            foreach (string regex in pattern.DirectoryRegexes)
            {
                string path = new DirectoryRegex(regex).GenerateFilePath();
                if (string.IsNullOrEmpty(path))
                    continue;
                foreach (string replaced in FilePathHelper.ReplacePathPlaceholders(path))
                    yield return replaced;
            }
        }

        /// <summary>"C:\Temp" gives "\Temp", as DirectoryState keeps it.</summary>
        internal static string WithoutDrive(string path)
        {
            int colon = path.IndexOf(':');
            return colon < 0 ? path : path.Substring(colon + 1);
        }
    }
}
