/*
 * Tracks browser downloads in a shared registry and tells listeners about them. When a download is
 * about to start, OnBeforeDownload picks a save path, asking through a save dialog if
 * Global.alwaysAskForDownloadLocation is set. It records a SecureDownload under the download's id
 * in Global.secureDownloads and lets the browser continue. Later, OnDownloadUpdated copies
 * progress, completion and cancellation into that record and raises Alarm. Adding and updating
 * records are serialized through the static eventlock, and each event is raised on a new thread so
 * the browser callback does not wait on listeners.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using CefSharp;

using CommunicationHandling;

namespace BrowserSubProcess.EventHandler
{
    public class BrowserDownloadHandler : IDownloadHandler
    {



        /// <summary>
        /// Taken by OnBeforeDownload while it adds a record and by OnDownloadUpdated while it
        /// changes one, so the two never overlap; it is public and static, so every handler
        /// instance shares it.
        /// </summary>
        public static readonly object eventlock = new object();
        /// <summary>
        /// Raised with the updated SecureDownload after each update of a tracked download, and by
        /// UpdateDownload, where the sender is null.
        /// </summary>
        public static event EventHandler<object> Alarm;

        /// <summary>
        /// Raised once for each download that was not cancelled at start, carrying its new
        /// SecureDownload.
        /// </summary>
        public static event EventHandler<object> DownloadAdded;

        /// <summary>
        /// Raised by TriggerDownloadDeleted with null sender and null argument, so listeners must
        /// read the registry themselves.
        /// </summary>
        public static event EventHandler<object> DownloadDeleted;


        public BrowserDownloadHandler()
        {
        }

        /// <summary>
        /// starts the download with this browser when it is added
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="downloadItem"></param>
        /// <param name="callback"></param>
        public void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // The suggested name is sanitized before it is joined to the folder, so it cannot add
            // extra path parts.
            string fileName = GetDownloadFileName(downloadItem.SuggestedFileName);
            // For example, a suggested "a/b.txt" becomes "a_b.txt", giving defaultDownloadLocation
            // + "\a_b.txt".
            string savepath = Global.defaultDownloadLocation + "\\" + fileName;
            if (Global.alwaysAskForDownloadLocation)
            {
                SaveFileDialog Fileopen = new SaveFileDialog
                {
                    Title = "Save File as",
                    InitialDirectory = Global.defaultDownloadLocation + "\\",
                    FileName = fileName
                };
                // Cancelling the dialog marks the item cancelled and disposes the callback, so the
                // check below skips registration and Continue is not called.
                if (Fileopen.ShowDialog() == DialogResult.OK)
                {
                    savepath = Fileopen.FileName;
                }
                else
                {
                    downloadItem.IsCancelled = true;
                    callback.Dispose();
                }
            }


            if (!downloadItem.IsCancelled)
            {
                SecureDownload sd = null;
                // The record is created and added while holding eventlock, so the add cannot
                // interleave with an update that holds the same lock.
                lock (eventlock)
                {
                    // The key is the browser's download id as a string; OnDownloadUpdated looks
                    // records up by the same string.
                    sd = new SecureDownload(downloadItem.SuggestedFileName, downloadItem.Url.ToString(),
                        savepath, downloadItem.Id.ToString());
                    Global.secureDownloads.addDownload(sd);
                }

                if (DownloadAdded != null)
                {
                    // The listener runs on its own thread, so a slow handler does not delay the
                    // start of the download; sd is shared with that thread.
                    Thread Thr = new Thread(() => DownloadAdded(this, sd))
                    {
                        Name = "DownloAdadded"
                    };
                    Thr.Start();

                }

                // The false argument tells CefSharp not to show its own save dialog, because the
                // path has already been chosen.
                callback.Continue(savepath, false);
            }
        }

        /// <summary>
        /// Replaces every invalid file-name character with '_', and a null name becomes empty. If
        /// only dots and spaces remain, the dots become '_' too: ".." yields "__". An empty or
        /// all-space name is returned unchanged.
        /// </summary>
        private static string GetDownloadFileName(string suggestedFileName)
        {
            string name = suggestedFileName ?? string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            if (name.Trim('.', ' ').Length == 0)
            {
                name = name.Replace('.', '_');
            }
            return name;
        }

        /// <summary>
        /// Fires DownloadDeleted on a new thread; the event carries no data.
        /// </summary>
        public static void TriggerDownloadDeleted()
        {

            if (DownloadDeleted != null)
            {
                Thread Thr = new Thread(() => DownloadDeleted(null, null))
                {
                    Name = "DownloaDeleted"
                };
                Thr.Start();

            }

        }

        /// <summary>
        /// Lets other code push a changed record to Alarm listeners, again on a separate thread.
        /// </summary>
        public static void UpdateDownload(SecureDownload sd)
        {

            if (Alarm != null)
            {
                Thread Thr = new Thread(() => Alarm(null, sd))
                {
                    Name = "Downloadlarm"
                };
                Thr.Start();

            }

        }

        /// <summary>
        /// get the datas from the current download
        /// </summary>
        /// <param name="browser"></param>
        /// <param name="downloadItem"></param>
        /// <param name="callback"></param>
        public void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // Only downloads registered by OnBeforeDownload are updated; ids missing from the
            // registry, such as downloads cancelled in the save dialog, are ignored.
            if (Global.secureDownloads.GetDownloads() != null)
            {
                if (Global.secureDownloads.GetDownloads().ContainsKey(downloadItem.Id.ToString()))
                {
                    Monitor.Enter(eventlock); //get a lock that no one can change the updatemask while using it
                    SecureDownload sd = Global.secureDownloads.GetDownloads()[downloadItem.Id.ToString()];


                    // Paths are compared without regard to letter case, so only a path that
                    // differs in more than case replaces savePath.
                    if (!sd.savePath.ToLower().Equals(downloadItem.FullPath.ToLower()))
                    {
                        sd.savePath = downloadItem.FullPath;
                    }

                    // Completion forces percentComplete to 100; the isComplete and isCanceled
                    // flags only ever move from false to true here.
                    if (downloadItem.IsComplete && !sd.isComplete)
                    {
                        sd.percentComplete = 100;
                        sd.isComplete = true;
                    }

                    if (downloadItem.IsCancelled && !sd.isCanceled)
                    {
                        sd.isCanceled = true;
                    }

                    // The cancel request on the record becomes a single callback.Cancel, because
                    // isCanceled is set first and later updates skip the call.
                    if (sd.cancel)
                    {
                        if (!sd.isCanceled)
                        {
                            sd.isCanceled = true;
                            callback.Cancel();
                        }

                    }

                    // Progress is copied only when at least one counter is nonzero, so an all-zero
                    // update keeps the earlier values; when it does run, the reported percent
                    // replaces the 100 set above.
                    if (downloadItem.CurrentSpeed != 0 || downloadItem.ReceivedBytes != 0 || downloadItem.PercentComplete != 0)
                    {
                        sd.percentComplete = downloadItem.PercentComplete;
                        sd.receivedBytes = downloadItem.ReceivedBytes;
                        sd.totalBytes = downloadItem.TotalBytes;
                        sd.currentSpeed = downloadItem.CurrentSpeed;
                        if (!string.IsNullOrWhiteSpace(downloadItem.FullPath))
                        {
                            // The display name follows the actual file: for example, "C:\d\report
                            // (1).pdf" gives "report (1).pdf".
                            var info = new FileInfo(downloadItem.FullPath);
                            sd.name = info.Name;
                        }
                    }
                    Monitor.Exit(eventlock);

                    // Alarm fires after the lock is released, with this handler as sender, on
                    // every update of a tracked download, even when nothing changed.
                    if (Alarm != null)
                    {
                        Thread Thr = new Thread(() => Alarm(this, sd))
                        {
                            Name = "DownloadAlarm"
                        };
                        Thr.Start();

                    }
                }

            }

        }


    }
}
