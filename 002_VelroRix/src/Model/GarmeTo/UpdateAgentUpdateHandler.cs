/*
 * Handles an agent update event: it downloads the package named in the event data, unpacks it if
 * it is a ZIP, starts the launcher and shuts down the running app. Prepare reads url, version and
 * app name and picks the download folder, and Validate checks those fields. ExecuteInternal
 * creates or restores a download whose state is kept in an XML file, then reacts when the download
 * stops. After a finished download, UnzipFile clears the folder, extracts each entry through
 * GetExtractionPath, checks the result with ValidateUnpackedZip and removes the archive.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using AbCommons.Helper;
using AbDownloader.Core;
using AbDownloader.Data;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace VelroRix.Model.GarmeTo
{
    /// <summary>
    /// Handler which handles an update for the Obrotia Agent.
    /// </summary>
    public class UpdateAgentUpdateHandler : global::AbApi.Models.AbApiEventHandler
    {
        private IDownloadItem _downloadItem;
        private Uri _uri;
        private string _stateFileName;
        private string _appName;
        private string _downloadDirectory;
        private string _version;
        
        public override void Prepare()
        {
            var jData = Data.Data;
            string url = (string)jData["url"];
            string version = (string)jData["version"];
            _version = version;
            _appName = Data.AppName;

            // The download folder sits beside the application folder, so C:\Apps\Agent\bin
            // downloads to C:\Apps\Agent\Download. A folder at a drive root has no parent, so a
            // per-app folder under the common application data folder is used instead.
            var directoryInfo = new DirectoryInfo(ApplicationPathHelper.GetApplicationPath());
            if (directoryInfo.Parent != null)
            {
                _downloadDirectory = Path.Combine(directoryInfo.Parent.FullName, "Download");
            }
            else
            {
                _downloadDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotia", _appName, "Download");
            }

            // Only absolute http or https URLs are accepted; anything else leaves _uri null so
            // Validate fails.
            if (Uri.TryCreate(url, UriKind.Absolute, out _uri) && (_uri.Scheme == Uri.UriSchemeHttp || _uri.Scheme == Uri.UriSchemeHttps))
            {
                try
                {
                    _stateFileName = Path.GetFileName(_uri.LocalPath);
                    if (!string.IsNullOrWhiteSpace(_stateFileName))
                    {
                        var filePath = Path.Combine(_downloadDirectory, _stateFileName);
                        if (File.Exists(filePath))
                        {
                            Logger?.Info($"To be downloaded file \"{_stateFileName}\" already exists. Deleting file now");
                            File.Delete(filePath);
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // A path method rejected the name, so the URL is dropped and Validate fails.
                    _uri = null;
                    _stateFileName = null;
                }
            }
            else
            {
                _uri = null;
            }
        }
        
        /// <summary>
        /// True only when Prepare produced an http(s) URI and both the app name and the download
        /// folder are non-blank; the version is not checked.
        /// </summary>
        public override bool Validate()
        {
            var isValid = (_uri != null &&
                    !string.IsNullOrWhiteSpace(_appName) &&
                    !string.IsNullOrWhiteSpace(_downloadDirectory));

            return isValid;
        }

        public override void ExecuteInternal()
        {
            // If a state file from an earlier attempt exists, the download item is restored from
            // it. Otherwise a new item saves to "setup" plus the URL's extension, e.g.
            // "setup.zip". The state is written at once, either way.
            var downloadStateFile = Path.Combine(_downloadDirectory, _stateFileName + ".xml");
            _downloadItem = (!File.Exists(downloadStateFile)
                    ? (IDownloadItem) new DownloadItem(new DownloadItemData(_uri, _downloadDirectory,"setup" + Path.GetExtension(_uri.LocalPath), true))
                    : DownloadStateSerializer.Deserialize(downloadStateFile));
            DownloadStateSerializer.Serialize(_downloadItem, downloadStateFile);

            _downloadItem.Stopped += (sender, args) =>
            {
                switch (sender.State.State)
                {
                    case DownloadState.Error:
                        Logger?.Error($"Error while downloading an Agent update. File: {sender.DownloadData?.DownloadLocation}");
                        break;
                    case DownloadState.FileNotFound:
                        Logger?.Error($"Could not find the Agent update to be downloaded. File: {sender.DownloadData?.DownloadLocation}");
                        break;
                    case DownloadState.Stopped:
                        Logger?.Info($"Agent update download has been stopped. File: {sender.DownloadData?.DownloadLocation}");
                        break;
                    // Only this case removes the state file, so a failed or stopped download
                    // leaves it for the File.Exists check in the next ExecuteInternal.
                    case DownloadState.Finished:
                        // Remove download state file.
                        File.Delete(downloadStateFile);

                        Logger?.Info($"Successfully downloaded file for {_appName} {_version}. File: {sender.DownloadData?.FileDestination}");

                        // Unzip the downloaded product
                        UnzipFile(sender.DownloadData);


                        // Start AbLauncher
                        var pathToAbLauncher = ApplicationPathHelper.GetAbLauncherPath(AbDefault.AbstractApplication.AppInformation);
                        // The app closes only after the launcher process is started; without a
                        // launcher the update stays unpacked and the app keeps running.
                        if (File.Exists(pathToAbLauncher))
                        {
                            Process.Start(new ProcessStartInfo()
                            {
                                FileName = pathToAbLauncher
                            });
                            Logger?.Info($"Started Process {pathToAbLauncher}");

                            // CLose Application
                            Application.Current.Dispatcher.BeginInvoke((ThreadStart) (() =>
                            {
                                // Application.Shutdown must run on the application's own thread,
                                // so the notify icon and the shutdown are queued on its dispatcher
                                // rather than run in the download callback.
                                var app = (App) Application.Current;
                                app.CloseNotifyIcon();
                                // Close currently running instance thus triggering automatic restart.
                                Application.Current.Shutdown(0);
                            }));
                        }
                        else
                        {
                            Logger?.Error($"Could not find AbLauncher for restart ({pathToAbLauncher})");
                        }
                        break;
                    case DownloadState.Unreachable:
                        Logger?.Error($"Agent download URL is not reachable. File: {sender.DownloadData?.DownloadLocation}");
                        break;
                    case DownloadState.VerificationMismatch:
                        Logger?.Error($"Checksum of downloaded Agent update file is not correct. File: {sender.DownloadData?.DownloadLocation}");
                        break;
                    default:
                        Logger?.Warn($"Unhandled DownloadState: {sender.State.State}");
                        break;
                }
            };

            App.NotificationManager.ShowDownloadNotification(_appName, _version);
            _downloadItem.DownloadAsync();
        }

        /// <summary>
        /// Helper which wraps the code for unzipping the downloaded installer.
        /// </summary>
        private void UnzipFile(DownloadItemData itemData)
        {
            // A name not ending in ".zip" (case-sensitive) is left as downloaded.
            if (!itemData.FileName.EndsWith(".zip"))
                return;

            // The folder is cleared first because ExtractToFile without overwrite throws an
            // IOException when a target file already exists.
            CleanDownloadDirectory(itemData);
            var isWeValidUnpackedData = true;

            try
            {
                using (var archive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
                {
                    try
                    {
                        foreach (var entry in archive.Entries)
                        {
                            var name = entry.FullName;
                            // Names ending in "/" are folders: the slash is trimmed and the folder
                            // is created so later files inside it can be written.
                            if (name.EndsWith("/"))
                            {
                                name = name.Substring(0, name.Length - 1);

                                // Create folder immediately
                                Directory.CreateDirectory(GetExtractionPath(itemData.FileDirectory, name));

                                continue;
                            }

                            // An IOException, including the one GetExtractionPath throws for an
                            // entry outside the folder, stops extraction at that entry and marks
                            // the data invalid. Files already extracted stay.
                            entry.ExtractToFile(GetExtractionPath(itemData.FileDirectory, name));
                        }
                    }
                    catch (IOException e)
                    {
                        Logger?.Error($"Error while extracting update file. Message: {e.Message}");
                        isWeValidUnpackedData = false;
                    }
                }

                //Now as we have extracted the ZIP we also no we can check if the ZIP has all needed entries (files and directories). 
                if(!ValidateUnpackedZip(itemData))
                {
                    // Go back to the start
                    Logger?.Error($"Invalid extraction of download: {itemData.FileName}");
                    // A failed check clears the extracted files again but keeps the archive.
                    CleanDownloadDirectory(itemData);
                }

                // Delete zip archive if we unpacked it successfully.
                if (isWeValidUnpackedData)
                {
                    // This depends only on extraction raising no IOException, not on the result of
                    // ValidateUnpackedZip.
                    File.Delete(itemData.FileDestination);
                }
            }
            catch (InvalidDataException invalidDataException)
            {
                // Can happen if the information in the update XML does not contain the correct URL
                Logger?.Error($"Could not unzip {itemData.FileDestination}");
                // ZipFile.Open throws InvalidDataException when the file is not a readable ZIP,
                // and the archive then stays on disk.
                Logger?.Error(invalidDataException);
            }
        }

        /// <summary>
        /// Resolves the target path of an archive entry and makes sure it lies within the given directory.
        /// </summary>
        private static string GetExtractionPath(string baseDirectory, string entryName)
        {
            // The trailing separator stops a sibling such as C:\dl2 from passing the prefix test
            // for C:\dl. With base C:\dl, entry "sub/a.txt" gives C:\dl\sub\a.txt, while
            // "../a.txt" resolves to C:\a.txt, fails the test and throws.
            var basePath = Path.GetFullPath(baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"Archive entry \"{entryName}\" points outside of the target directory.");
            }

            return fullPath;
        }

        /// <summary>
        /// Reopens the archive and checks that each entry exists in the download folder, as a
        /// folder for names ending in "/" and as a file otherwise. The first missing entry returns
        /// false, and an archive with no entries passes. Paths here are joined with Path.Combine,
        /// not GetExtractionPath.
        /// </summary>
        private bool ValidateUnpackedZip(DownloadItemData itemData)
        {
            var zipValidatedWithSuccess = true;

            using (var archive = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
            {
                try
                {
                    foreach (var entry in archive.Entries)
                    {
                        var name = entry.FullName;
                        if (name.EndsWith("/"))
                        {
                            //Directory entry

                            //Remove traling '/'
                            name = name.Substring(0, name.Length - 1);

                            if (Directory.Exists(Path.Combine(itemData.FileDirectory, name)))
                            {
                                continue;
                            }

                            zipValidatedWithSuccess = false;
                            break;
                        }

                        //File entry

                        if (File.Exists(Path.Combine(itemData.FileDirectory, name)))
                        {
                            continue;
                        }

                        zipValidatedWithSuccess = false;
                        break;
                    }
                }
                catch (IOException e)
                {
                    Logger?.Error($"Error while validating unzipped download. Message: {e.Message}");
                    zipValidatedWithSuccess = false;
                }
            }
            

            return zipValidatedWithSuccess;
        }

        /// <summary>
        /// Deletes every file in the download folder except the one whose full path equals
        /// FileDestination (ordinal, case-sensitive), plus every subfolder and its contents. A null
        /// item, a blank folder name or a missing folder does nothing.
        /// </summary>
        private static void CleanDownloadDirectory(DownloadItemData itemData)
        {
            // Delete all other files / folders in download folder.
            if (string.IsNullOrWhiteSpace(itemData?.FileDirectory) || !Directory.Exists(itemData.FileDirectory))
            {
                return;
            }

            var dirToUnpack = new DirectoryInfo(itemData.FileDirectory);

            var downloadedFiles = dirToUnpack.GetFiles();
            foreach (var downloadedFile in downloadedFiles)
            {
                if (!downloadedFile.FullName.Equals(itemData.FileDestination))
                {
                    downloadedFile.Delete();
                }
            }

            var downloadedDirs = dirToUnpack.GetDirectories();
            foreach (var downloadedDir in downloadedDirs)
            {
                downloadedDir.Delete(recursive: true);
            }
        }

    }
}
