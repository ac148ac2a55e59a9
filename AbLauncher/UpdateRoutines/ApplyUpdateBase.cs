using System.IO;

namespace AbLauncher.UpdateRoutines
{
    /// <summary>
    /// Base of the update routines the launcher runs: it asks whether an update can be applied, applies it, and
    /// reverts it when the updated program fails.
    /// </summary>
    public abstract class ApplyUpdateBase
    {
        public ApplyUpdateConfiguration Configuration { get; set; }

        public bool CanApplyUpdate() => CanApplyUpdateInternal();

        public void ApplyUpdate() => ApplyUpdateInternal();

        public void RevertUpdate() => RevertUpdateInternal();

        protected abstract bool CanApplyUpdateInternal();

        protected abstract void ApplyUpdateInternal();

        protected abstract void RevertUpdateInternal();

        /// <summary>
        /// Swaps folders by renaming them, which works while the program's assemblies are still loaded.
        /// Apply (revertFolder null): the target folder becomes the backup folder, the source folder the target.
        /// Revert: the revert folder goes back to the source folder, the backup folder back to the target.
        /// </summary>
        protected void RenameDirectoryWithOpenedAssemblies(string sourceFolder, string targetFolder, string revertFolder)
        {
            string backupFolder = Configuration.BackupFolder;
            if (revertFolder == null)
            {
                if (Directory.Exists(backupFolder))
                {
                    Directory.Delete(backupFolder, true);
                }
                if (Directory.Exists(targetFolder))
                {
                    Directory.Move(targetFolder, backupFolder);
                }
                Directory.Move(sourceFolder, targetFolder);
            }
            else
            {
                if (Directory.Exists(sourceFolder))
                {
                    Directory.Delete(sourceFolder, true);
                }
                Directory.Move(revertFolder, sourceFolder);
                Directory.Move(backupFolder, targetFolder);
            }
        }
    }
}
