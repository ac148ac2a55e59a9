using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChuckCore.Helpers;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Perform.StateFactories
{
    /// <summary>
    /// Finds the files a file pattern's name patterns match in the directories of its parent
    /// directory patterns, older than its minimum age; DirectoryStates holds those directories.
    /// A file that an earlier pattern already found is left out, unless content patterns read this
    /// pattern's files.
    /// </summary>
    internal class FileStateFactory : StateFactory<CFilePattern, FileState>
    {
        private readonly List<DiskState> _diskStates;
        private readonly List<string> _searchExceptions;
        private readonly IDriveScanner _driveScanner;
        private readonly bool _hasContentPatterns;
        private readonly ISet<int> _fileStatesPaths;

        public FileStateFactory(CFilePattern pattern, List<DiskState> diskStates, List<string> searchExceptions, IDriveScanner driveScanner,
            List<CFileContentPattern> fileContentPatterns, ISet<int> fileStatesPaths)
            : base(pattern)
        {
            _diskStates = diskStates;
            _searchExceptions = searchExceptions ?? new List<string>();
            _driveScanner = driveScanner;
            _hasContentPatterns = fileContentPatterns != null && fileContentPatterns.Any(content => content.ParentFilePatternId == pattern.Id);
            _fileStatesPaths = fileStatesPaths;
        }

        internal List<DirectoryState> DirectoryStates { get; } = new List<DirectoryState>();

        internal override void ExecuteScanForPattern()
        {
            InvokeScanStarted();
            DateTime newest = DateTime.Now.AddTicks(-Pattern.MinAgeInTicks);
            foreach (CDirectoryPattern directoryPattern in Pattern.ParentDirectories)
                foreach (DiskState disk in DirectoryStateFactory.DisksOf(directoryPattern, _diskStates))
                    foreach (string directory in DirectoryStateFactory.ReplacedPaths(directoryPattern))
                        foreach (string fileRegex in Pattern.FileRegexes)
                            foreach (string path in _driveScanner.GetAllFilesInDirectory(disk.DriveLetter, directory, fileRegex))
                                AddFile(new FileInfo(path), disk, directoryPattern, newest);
            InvokeScanFinished();
        }

        private void AddFile(FileInfo file, DiskState disk, CDirectoryPattern directoryPattern, DateTime newest)
        {
            if (_searchExceptions.Any(exception => file.FullName.IndexOf(exception, StringComparison.OrdinalIgnoreCase) >= 0))
                return;
            if (Pattern.MinAgeInTicks > 0 && file.LastWriteTime > newest)
                return;
            if (!_hasContentPatterns && _fileStatesPaths != null)
                lock (_fileStatesPaths)
                    if (!_fileStatesPaths.Add(file.FullName.ToLowerInvariant().GetHashCode()))
                        return;
            string directoryPath = DirectoryStateFactory.WithoutDrive(file.DirectoryName);
            DirectoryState directory = DirectoryStates.FirstOrDefault(state => state.Disk == disk && state.Path == directoryPath);
            if (directory == null)
            {
                directory = new DirectoryState(disk, directoryPath, directoryPattern);
                DirectoryStates.Add(directory);
            }
            AddState(new FileState(file, disk, directory, Pattern, Pattern.DeletePrevented) { IsFileContentPatternExisting = _hasContentPatterns });
        }
    }
}
