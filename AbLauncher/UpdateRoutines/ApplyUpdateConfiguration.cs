using System.IO;

namespace AbLauncher.UpdateRoutines
{
    /// <summary>
    /// The folders of an installed program that an update routine works on.
    /// </summary>
    public class ApplyUpdateConfiguration
    {
        /// <summary>The program's executable in the program folder.</summary>
        public string ExecutablePath { get; set; }

        /// <summary>The folder the update was extracted into.</summary>
        public string DownloadFolder { get; set; }

        /// <summary>The folder the program runs from.</summary>
        public string ProgramFolder { get; set; }

        /// <summary>The file name (a search pattern) of the executable the update must hold.</summary>
        public string LaunchingExecutable { get; set; }

        /// <summary>Where the replaced program folder is kept: "Backup" beside the program folder.</summary>
        public string BackupFolder => Path.Combine(Path.GetDirectoryName(ProgramFolder.TrimEnd('\\', '/')), "Backup");
    }
}
