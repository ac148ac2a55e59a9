using System;
using System.Collections.Generic;
using System.Linq;

namespace FusionLogic.Filter
{
    /// <summary>
    /// Paths the scan leaves out. The scan compares them ignoring case: the Windows folders as path
    /// prefixes, the others as parts of a path.
    /// </summary>
    public static class Blacklists
    {
        /// <summary>
        /// The Windows and program folders of this computer (none where the system has no such folder).
        /// </summary>
        public static readonly List<string> WINDOWS_FOLDER_BLACKLIST = new[]
        {
            Environment.SpecialFolder.Windows,
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86
        }.Select(Environment.GetFolderPath).Where(path => path.Length > 0).ToList();

        /// <summary>
        /// The folders NTFS keeps for itself.
        /// </summary>
        public static readonly List<string> NTFS_SYSTEMFILES_BLACKLIST = new List<string>
        {
            @"\$Recycle.Bin\",
            @"\System Volume Information\",
            @"\$Extend\"
        };

        /// <summary>
        /// The junctions of the user profiles, which point at folders the scan reaches anyway.
        /// </summary>
        public static readonly List<string> OTHER_BLACKLIST = new List<string>
        {
            @"\Documents and Settings\",
            @"\All Users\",
            @"\Default User\",
            @"\Application Data\",
            @"\Local Settings\",
            @"\My Documents\",
            @"\My Music\",
            @"\My Pictures\",
            @"\My Videos\"
        };
    }
}
