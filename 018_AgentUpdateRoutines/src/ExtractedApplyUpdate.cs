/*
 * Swaps an already extracted update from the download folder into the program folder. The check
 * waits up to about ten seconds for processes named after the configured executable to exit, then
 * requires exactly one launching executable in the download folder. Applying passes both folders
 * to the inherited rename helper and recreates an empty download folder, which revert later uses
 * as its sign to rename back.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using AbLauncher.UpdateRoutines;

namespace Agent.UpdateRoutines
{
    public class ExtractedApplyUpdate : ApplyUpdateBase
    {
        private const int TimeOutThreshold = 10;

        /// <summary>
        /// Never reset, so the ten waits are shared by every check on one instance.
        /// </summary>
        private int _timeoutCounter;

        protected override bool CanApplyUpdateInternal()
        {
            if (!File.Exists(Configuration.ExecutablePath))
            {
                return false;
            }

            var fileInfo = new FileInfo(Configuration.ExecutablePath);
            // wait for the running agent to exit so its folder can be renamed
            while (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fileInfo.Name)).Length > 0)
            {
                // Ten one-second sleeps give a limit of about ten seconds.
                if (this._timeoutCounter == TimeOutThreshold)
                {
                    return false;
                }

                this._timeoutCounter++;
                Thread.Sleep(1000);
            }

            var destinationFolder = new DirectoryInfo(Configuration.DownloadFolder);
            return destinationFolder.GetFiles(Configuration.LaunchingExecutable).Length == 1;
        }

        protected override void ApplyUpdateInternal()
        {
            try
            {
                this.RenameDirectoryWithOpenedAssemblies(Configuration.DownloadFolder, Configuration.ProgramFolder, null);
                Directory.CreateDirectory(Configuration.DownloadFolder);
            }
            catch (Exception)
            {
                throw;
            }
        }


        protected override void RevertUpdateInternal()
        {
            // An existing download folder with no files means apply got past its recreate step.
            if (Directory.Exists(Configuration.DownloadFolder) && Directory.GetFiles(Configuration.DownloadFolder).Length == 0)
            {
                this.RenameDirectoryWithOpenedAssemblies(Configuration.DownloadFolder, Configuration.ProgramFolder, Configuration.ProgramFolder);
            }
        }
    }
}
