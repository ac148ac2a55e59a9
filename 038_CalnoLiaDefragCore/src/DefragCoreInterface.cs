/*
 * Bridges the native defragmentation wrapper to .NET callers through events. A hidden DllMessage
 * window receives the wrapper's text messages, and the wrapper's started, paused, resumed,
 * cluster-map and statistics callbacks are raised again as this class's events.
 * StartDefragmentation runs one job on a background thread that holds SyncLock while it writes a
 * script file, builds the drive's file list and cluster data, and passes the script to
 * DllWrapper.Defragment. defragIsRunning turns away a second start while a job is queued or
 * active. StopDefrag, PauseDefrag and ResumeDefrag act on the running job through the wrapper.
 */
namespace CalnoLia.DefragCore
{
    using AbLog;
    using CalnoLia.DefragCore.DllHandling;
    using CalnoLia.DefragCore.Scripts;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Threading;

    public class DefragCoreInterface
    {
        /// <summary>
        /// Set on the caller's thread just before the worker starts, and cleared by the worker when
        /// it ends or gives up waiting for SyncLock.
        /// </summary>
        private bool defragIsRunning;
        private readonly object SyncLock = new object();
        private readonly object SyncLock2 = new object();
        private DllMessage m;
        /// <summary>
        /// Drive of the most recent start, kept so StopDefrag can cancel its file scanning.
        /// </summary>
        private DriveObject currentObj;

        public event DefragStatisticsCreated defragStatisticsCreated;

        public event ClustermapGenerated clusterMapGenerated;

        public event DefragMessageReceived defragMessageReceived;

        public event DefragAction defragAction;

        public DefragCoreInterface()
        {
            m = new DllMessage();
            m.defragMessageReceived += new DllMessage.DefragMessageReceived(m_defragMessageReceived);
            // Reading m.Handle makes WinForms create the window, so the wrapper receives a real
            // handle here; messages sent to that window are decoded in DllMessage.WndProc and
            // arrive at m_defragMessageReceived.
            DllWrapper.AttachWindow(m.Handle);
            DllWrapper.defragStarted += new DllWrapper.DefragStarted(DllWrapper_defragStarted);
            DllWrapper.defragResumed += new DllWrapper.DefragResumed(DllWrapper_defragResumed);
            DllWrapper.defragPaused += new DllWrapper.DefragPaused(DllWrapper_defragPaused);
            DllWrapper.defragStopped += new DllWrapper.DefragStopped(DllWrapper_defragStopped);
            DllWrapper.defragFinished += new DllWrapper.DefragFinished(DllWrapper_defragFinished);
            DllWrapper.clusterMapGenerated += new DllWrapper.ClustermapGenerated(DllWrapper_clusterMapGenerated);
            DllWrapper.defragStatisticsCreated += new DllWrapper.DefragStatisticsCreated(DllWrapper_defragStatisticsCreated);
        }

        /// <summary>
        /// Undoes the constructor. The removals use fresh delegates, which match the ones added
        /// earlier because delegate equality compares target and method.
        /// </summary>
        ~DefragCoreInterface()
        {
            m.defragMessageReceived -= new DllMessage.DefragMessageReceived(m_defragMessageReceived);
            m.Dispose();
            DllWrapper.defragStarted -= new DllWrapper.DefragStarted(DllWrapper_defragStarted);
            DllWrapper.defragResumed -= new DllWrapper.DefragResumed(DllWrapper_defragResumed);
            DllWrapper.defragPaused -= new DllWrapper.DefragPaused(DllWrapper_defragPaused);
            DllWrapper.defragStopped -= new DllWrapper.DefragStopped(DllWrapper_defragStopped);
            DllWrapper.defragFinished -= new DllWrapper.DefragFinished(DllWrapper_defragFinished);
            DllWrapper.clusterMapGenerated -= new DllWrapper.ClustermapGenerated(DllWrapper_clusterMapGenerated);
            DllWrapper.defragStatisticsCreated -= new DllWrapper.DefragStatisticsCreated(DllWrapper_defragStatisticsCreated);
        }

        private void m_defragMessageReceived(string message)
        {
            if (defragMessageReceived != null)
            {
                defragMessageReceived(message);
            }
        }

        private void DllWrapper_defragStarted()
        {
            if (defragAction != null)
            {
                defragAction(DefragActionCode.Started);
            }
        }

        private void DllWrapper_defragFinished()
        {
        }

        private void DllWrapper_defragResumed()
        {
            if (defragAction != null)
            {
                defragAction(DefragActionCode.Resumed);
            }
        }

        private void DllWrapper_defragPaused()
        {
            if (defragAction != null)
            {
                defragAction(DefragActionCode.Paused);
            }
        }

        private void DllWrapper_defragStopped()
        {
        }

        private void DllWrapper_clusterMapGenerated(DiskmapDrawStruct[] clusterMaps)
        {
            if (clusterMapGenerated != null)
            {
                clusterMapGenerated(clusterMaps);
            }
        }

        private void DllWrapper_defragStatisticsCreated(DefragStatistics ds)
        {
            if (defragStatisticsCreated != null)
            {
                defragStatisticsCreated(ds);
            }
        }

        /// <summary>
        /// Codes passed to defragAction. On a full run the worker raises CreatingFileList,
        /// FileListCreated, Defragging and DefraggingFinished in that order; Started, Paused and
        /// Resumed relay the wrapper's callbacks.
        /// </summary>
        public enum DefragActionCode
        {
            CreatingFileList,
            FileListCreated,
            Defragging,
            DefraggingFinished,
            Analysing,
            Stopped,
            Started,
            Paused,
            Resumed
        }

        public delegate void ClustermapGenerated(DiskmapDrawStruct[] clusterMaps);

        public delegate void DefragAction(DefragActionCode code);

        public delegate void DefragMessageReceived(string message);

        public delegate void DefragStatisticsCreated(DefragStatistics ds);

        public event FileAddedAction fileAddedAction;

        /// <summary>
        /// Progress callback for building the file list; after each scanning phase the worker also
        /// sends an empty path with curcount and count of -1 to mark that phase as done.
        /// </summary>
        public delegate void FileAddedAction(string filePath, int curcount, int count);

        private void addedFile(string filePath, int curcount, int count)
        {
            if (fileAddedAction != null)
            {
                fileAddedAction(filePath, curcount, count);
            }
        }

        /// <summary>
        /// Returns at once, raising no event, when a job is already flagged as running or the
        /// strategy is NoDefrag. Otherwise it clears the drive's cancel state and starts the
        /// worker.
        /// </summary>
        public void StartDefragmentation(DriveObject driveObject, DefragStrategies defragmentationAlogrithm, int priority)
        {
            if (defragIsRunning)
            {
                return;
            }
            if (defragmentationAlogrithm == DefragStrategies.NoDefrag)
            {
                return;
            }
            driveObject.resetCancel();
            Thread start = new Thread(delegate ()
            {
                // Waits up to 20 seconds for SyncLock, so two workers never scan and defragment at
                // the same time; on timeout the else branch clears the flag and reports
                // DefraggingFinished without doing any work.
                if (Monitor.TryEnter(SyncLock, 20000))
                {
                    // The colon is stripped from the drive letter, so "C:" reaches the script
                    // writer as "C".
                    string path = ScriptFileCreator.CreateDefragScript(driveObject.driveLetter.Replace(":", string.Empty), defragmentationAlogrithm, priority);
                    try
                    {
                        if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        {
                            return;
                        }
                        if (defragAction != null)
                        {
                            defragAction(DefragActionCode.CreatingFileList);
                        }
                        // addedFile forwards each file reported during the two scans below;
                        // detaching it afterwards keeps a later start from attaching a second copy
                        // to the same drive.
                        driveObject.fileAddedAction += new DriveObject.FileAddedAction(addedFile);
                        driveObject.CreateListOfFilenamesOnDrive();
                        if (fileAddedAction != null)
                        {
                            fileAddedAction("", -1, -1);
                        }
                        if (defragAction != null)
                        {
                            defragAction(DefragActionCode.FileListCreated);
                        }
                        driveObject.GetVolumeFreeAndFileClusters();
                        if (fileAddedAction != null)
                        {
                            fileAddedAction("", -1, -1);
                        }
                        driveObject.fileAddedAction -= new DriveObject.FileAddedAction(addedFile);
                        if (defragAction != null)
                        {
                            defragAction(DefragActionCode.Defragging);
                        }
                        // The script is removed only after the wrapper call returns; if anything
                        // above throws, the exception is logged as fatal and the job ends through
                        // finally.
                        DllWrapper.Defragment(path, defragmentationAlogrithm);
                        ScriptFileCreator.DeleteDefragScript();
                    }
                    catch (System.Exception ae)
                    {
                        Log.Instance.Fatal(ae);
                    }
                    finally
                    {
                        // Runs on success, on exception and without a script alike: clears the flag,
                        // reports DefraggingFinished, then releases the lock.
                        defragIsRunning = false;
                        if (defragAction != null)
                        {
                            defragAction(DefragActionCode.DefraggingFinished);
                        }
                        Monitor.Exit(SyncLock);
                    }
                }
                else
                {
                    defragIsRunning = false;
                    if (defragAction != null)
                    {
                        defragAction(DefragActionCode.DefraggingFinished);
                    }
                }
            });
            // currentObj and the flag are set before Start, so a call made right after this one
            // sees the job as running and StopDefrag can reach this drive. IsBackground lets the
            // process exit without waiting for the worker.
            currentObj = driveObject;
            start.IsBackground = true;
            defragIsRunning = true;
            start.Start();
        }

        /// <summary>
        /// Does nothing unless a job is flagged as running; otherwise it cancels the drive's
        /// scanning first and then asks the wrapper to stop.
        /// </summary>
        public void StopDefrag()
        {
            if (defragIsRunning)
            {
                currentObj.cancelAll();
                DllWrapper.Stop(false);
            }
        }

        /// <summary>
        /// Pause and resume go straight to the wrapper without checking defragIsRunning; the
        /// wrapper's paused and resumed callbacks then raise defragAction.
        /// </summary>
        public void PauseDefrag()
        {
            DllWrapper.Pause();
        }

        public void ResumeDefrag()
        {
            DllWrapper.Resume();
        }
    }
}
