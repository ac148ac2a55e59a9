/*
 * Holds the results of a pattern scan as six separate lists of disk, directory, file, file
 * content, registry key and registry data states. The lists are assigned only by a constructor,
 * since every setter is private.
 */
using System.Collections.Generic;
using ChuckCore.Model;

namespace ChuckCore.Perform
{
    public class PatternsScanResult
    {
        /// <summary>
        /// Leaves all six lists null, so readers of this result must check for null.
        /// </summary>
        public PatternsScanResult()
        {
            
        }

        /// <summary>
        /// Keeps the passed list references as given, without copying, and a null argument stays
        /// null.
        /// </summary>
        public PatternsScanResult(List<DiskState> diskStates, List<DirectoryState> directoryStates, List<FileState> fileStates, List<FileContentState> fileContentStates, List<RegistryKeyState> registryStates, List<RegistryDataState> registryDataStates)
        {
            DiskStates = diskStates;
            DirectoryStates = directoryStates;
            FileStates = fileStates;
            FileContentStates = fileContentStates; 
            RegistryStates = registryStates;
            RegistryDataStates = registryDataStates;
        }

        public List<RegistryDataState> RegistryDataStates { get; private set;}

        public List<RegistryKeyState> RegistryStates { get; private set;}

        public List<FileContentState> FileContentStates { get; private set;}

        public List<FileState> FileStates { get; private set;}

        public List<DirectoryState> DirectoryStates { get; private set;}

        public List<DiskState> DiskStates { get; private set; }
    }
}
