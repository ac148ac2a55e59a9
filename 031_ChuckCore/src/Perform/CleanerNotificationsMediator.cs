using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Model.Results;
using ChuckCore.Perform.StateFactories;
using NorneZa;
using AbDriveScan.EventArgs;
using SevenZip;

namespace ChuckCore.Perform
{
    /// <summary>
    /// Relays scanner, compression and deletion callbacks to subscribers and tracks which action
    /// steps are running. With InvokeEventsSynchronus false, handlers run on thread pool threads in
    /// no fixed order, so listeners must marshal to their own thread themselves.
    /// </summary>
    public class CleanerNotificationsMediator
    {
        #region Private Attributes
        private SystemScanStatus _scanStatus;
        /// <summary>
        /// Holds each step at most once. Every method below locks on this list, so any other code
        /// touching it must take the same lock.
        /// </summary>
        public readonly List<ActionStep> _runningActions = new List<ActionStep>();
        #endregion
        
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanerNotificationsMediator"/> class.
        /// </summary>
        public CleanerNotificationsMediator(ErrorHandler log)
        {
            // Must not be null: InvokeDisposedEvent and InvokeThreadException log through it.
            Log = log;
        }
        #endregion
       
        #region Public & Protected methods
        /// <summary>
        /// Blocks the caller until CREATING_BACKUP leaves the running set and returns at once if it
        /// is not in the set. Without a matching finish this never returns.
        /// </summary>
        public void WaitForBackupToBeFinished()
        {
            while (ContainsRunningAction(ActionStep.CREATING_BACKUP))
            {
                // Polls every 250 ms, so the return can lag the finish by up to a quarter of a
                // second.
                Thread.Sleep(250);
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether [abort].
        /// </summary>
        /// <value><c>true</c> if [abort]; otherwise, <c>false</c>.</value>
        public bool Abort { get; set;}

        public SystemScanStatus ScanStatus
        { 
            get { return _scanStatus; }
        }
        public ErrorHandler Log { get; private set; }
        /// <summary>
        /// Determines whether [events invoked synchronus].
        /// </summary>
        /// <value><c>true</c> if [events invoked synchronus]; otherwise, <c>false</c>.</value>
        public bool InvokeEventsSynchronus
        {
            // Settable only from outside. Each Invoke method reads it on every call, so set it
            // before events start flowing, or a run will mix both modes.
            private get; set;
        }
        #endregion
        public void AddRunningAction(ActionStep step)
        {
            lock (_runningActions)
            {
                // Set semantics: a second start of the same step is ignored, so one finish clears
                // it even after two starts.
                if (!_runningActions.Contains(step))
                {
                    _runningActions.Add(step);
                }
            }
        }

        public void RemoveRunningAction(ActionStep step)
        {
            lock (_runningActions)
            {
                // Removing a step that is not in the set does nothing.
                if (_runningActions.Contains(step))
                {
                    _runningActions.Remove(step);
                }
            }
        }

        public bool ContainsRunningAction(ActionStep step)
        {
            lock (_runningActions)
            {
                return _runningActions.Contains(step);
            }
        }
        
        public event EventHandler<TracesDeletedEventArgs> ChangingData;
        public event EventHandler Disposed;
        public event ThreadExceptionEventHandler ThreadException;
        public event ActionStepChanged ActionStarted;
        public event ActionStepChanged ActionFinished;
        /// <summary>
        /// Occurs when [file compression started].
        /// </summary>
        public event EventHandler<FileNameEventArgs> FileCompressionStarted;
        /// <summary>
        /// Occurs when [compressing].
        /// </summary>
        public event EventHandler<ProgressEventArgs> Compressing;
        /// <summary>
        /// Occurs when [wash and go results created].
        /// </summary>
        public event WashAndGoResultsCreated WashAndGoResultsCreated;
        /// <summary>
        /// Occurs when [deleting data].
        /// </summary>
        public event EventHandler<TracesDeletedEventArgs> DeletingData;
        public void InvokeDisposedEvent()
        {
            // Unlike the other events, this one always runs synchronously on the caller's thread.
            // Handler exceptions are logged instead of propagated.
            if (Disposed == null)
            {
                return;

            }

            try
            {
                EventArgs args = new EventArgs();
                Disposed.Invoke(this, args);
            }
            catch (Exception exp)
            {
                Log.LogException(exp);
            }
        }

        /// <summary>
        /// Invokes the changing data.
        /// </summary>
        /// <param name="e">The <see cref="TracesDeletedEventArgs"/> instance containing the event data.</param>
        private void InvokeChangingData(TracesDeletedEventArgs e)
        {
            // Copy the delegate before the null check so an unsubscribe in between cannot leave a
            // null handler. Every Invoke method below follows this pattern.
            EventHandler<TracesDeletedEventArgs> handler = ChangingData;
            if (handler == null)
            {
                return;
            }
			// In synchronous mode, handler exceptions reach the caller. In asynchronous mode, e is
			// shared with the queued callback, so the caller must not change it afterwards. An
			// exception thrown there is unhandled on a pool thread and ends the process.
			if (InvokeEventsSynchronus)
			{
                handler(this,e);
			}
			else
			{
		        ThreadPool.QueueUserWorkItem(state => handler(this, e));
			}
        }

        public void InvokeDeletingData(TracesDeletedEventArgs e)
        {
            EventHandler<TracesDeletedEventArgs> handler = DeletingData;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(this, e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, e));
            }
        }

        

        /// <summary>
        /// Invokes the file compression started.
        /// </summary>
        /// <param name="e">The <see cref="SevenZip.FileNameEventArgs"/> instance containing the event data.</param>
        public void InvokeFileCompressionStarted(FileNameEventArgs e)
        {
            EventHandler<FileNameEventArgs> handler = FileCompressionStarted;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(this, e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, e));
            }
        }

        /// <summary>
        /// Invokes the file compression started.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SevenZip.FileNameEventArgs"/> instance containing the event data.</param>
        public void InvokeFileCompressionStarted( object sender, FileNameEventArgs e)
        {
            // This EventHandler-shaped overload can be subscribed directly to SevenZipSharp
            // compressor events. The original sender is dropped, and listeners see the mediator as
            // sender.
            InvokeFileCompressionStarted(e);
        }
        public void InvokeCompressing(object sender, ProgressEventArgs e)
        {
            // Same adapter for compression progress events.
            InvokeCompressing(e);
        }
        /// <summary>
        /// Invokes the compressing.
        /// </summary>
        /// <param name="e">The <see cref="SevenZip.ProgressEventArgs"/> instance containing the event data.</param>
        private void InvokeCompressing(ProgressEventArgs e)
        {
            EventHandler<ProgressEventArgs> handler = Compressing;
            if (handler == null)
            {
                return;
            }

            if (InvokeEventsSynchronus)
            {
                handler(this,e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, e));
            }
        }


        public void InvokeThreadException(ThreadExceptionEventArgs e)
        {
            // Logged before the subscriber check, so the exception is recorded even when nobody
            // listens.
            Log.LogException("Thread Exception invoked:", e.Exception);
            ThreadExceptionEventHandler handler = ThreadException;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(this, e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, e));
            }       
        }
       
        /// <summary>
        /// Invokes the action started.
        /// </summary>
        /// <param name="actionStepType">Type of the action step.</param>
        public void InvokeActionStarted(ActionStep actionStepType)
        {
            // Recorded before raising, even with no subscribers, so handlers and
            // ContainsRunningAction already see the step as running.
            AddRunningAction(actionStepType);
            ActionStepChanged handler = ActionStarted;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(actionStepType);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(actionStepType));
            }
        }

        /// <summary>
        /// Invokes the action finished.
        /// </summary>
        /// <param name="actionStepType">Type of the action step.</param>
        public void InvokeActionFinished(ActionStep actionStepType)
        {
            // Cleared before raising. This is what releases WaitForBackupToBeFinished when the
            // step is CREATING_BACKUP.
            RemoveRunningAction(actionStepType);
            ActionStepChanged handler = ActionFinished;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(actionStepType);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(actionStepType));
            }
        }
        /// <summary>
        /// Invokes the wash and go results created.
        /// </summary>
        /// <param name="results">The results.</param>
        public void InvokeWashAndGoResultsCreated(WgoResults results)
        {
            WashAndGoResultsCreated handler = this.WashAndGoResultsCreated;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(results);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(results));
            }
        }
        #region File State Scan
        public event StateFactory<CFilePattern, FileState>.DStateCreated FileStateCreated;
        /// <summary>
        /// Invokes the file state created.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void InvokeFileStateCreated(FileState newState)
        {
            StateFactory<CFilePattern, FileState>.DStateCreated handler = FileStateCreated;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(newState);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(newState));
            }
        }
        #endregion
        #region File Content State
        public event StateFactory<CFileContentPattern, FileContentState>.DStateCreated FileContentStateCreated;
        /// <summary>
        /// Invokes the file content state created.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void InvokeFileContentStateCreated(FileContentState newState)
        {
            StateFactory<CFileContentPattern, FileContentState>.DStateCreated handler = FileContentStateCreated;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(newState);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(newState));
            }
        }
        #endregion
        public event StateFactory<CFilePattern, FileState>.DStateCreated FileStateRemoved;
        public void InvokeFileStateRemoved(FileState newState)
        {
            StateFactory<CFilePattern, FileState>.DStateCreated handler = FileStateRemoved;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(newState);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(newState));
            }
        }
        /// <summary>
        /// Occurs when [number files scanned changed].
        /// </summary>
        public event EventHandler<CreatingDatabaseEventArgs> NumberFilesScannedChanged;
        /// <summary>
        /// Occurs when [registry key state created].
        /// </summary>
        public event StateFactory<CRegistryPattern, RegistryKeyState>.DStateCreated RegistryKeyStateCreated;
        /// <summary>
        /// Invokes the registry state created.
        /// </summary>
        /// <param name="newState">The new state.</param>
        private void InvokeRegistryStateCreated(RegistryKeyState newState)
        {
            StateFactory<CRegistryPattern, RegistryKeyState>.DStateCreated handler = RegistryKeyStateCreated;
            if (handler == null)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(newState);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(newState));
            }
        }
        #region NumberFilesScanned Event

        /// <summary>
        /// Invokes the number files scanned changed.
        /// </summary>
        /// <param name="e">The <see cref="CreatingDatabaseEventArgs"/> instance containing the event data.</param>
        public void InvokeNumberFilesScannedChanged(CreatingDatabaseEventArgs e)
        {
            EventHandler<CreatingDatabaseEventArgs> handler = NumberFilesScannedChanged;
            if (handler == null)
            {
                return;
            }

            // Counts of zero or below are dropped, so listeners never get an update with no
            // scanned files.
            if (e.NumberOfFilesScanned <= 0)
            {
                return;
            }
            if (InvokeEventsSynchronus)
            {
                handler(this, e);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(state => handler(this, e));
            }
        }
        #endregion
        #region DiskScan
        /// <summary>
        /// Disks the state scan started.
        /// </summary>
        public void DiskStateScanStarted()
        {
            //Nothing to do here
        }

        /// <summary>
        /// Disks the state created.
        /// </summary>
        /// <param name="state">The state.</param>
        public void DiskStateCreated(DiskState state)
        {
            //Nothing to do here
        }

        /// <summary>
        /// Disks the scan finished.
        /// </summary>
        public void DiskStateScanFinished()
        {
            //Nothing to do here
        }
        #endregion
        #region DirectoryScan
        /// <summary>
        /// Directories the state scan started.
        /// </summary>
        public void DirectoryStateScanStarted()
        {
            //Do nothing here  
        }
        /// <summary>
        /// Directories the state created.
        /// </summary>
        /// <param name="state">The state.</param>
        public void DirectoryStateCreated(DirectoryState state)
        {
            //Do nothing here
        }
        /// <summary>
        /// Directories the state scan finished.
        /// </summary>
        public void DirectoryStateScanFinished()
        {
            //Do nothing here
        }
        #endregion
        #region FileScan
        /// <summary>
        /// Files the state scan started.
        /// </summary>
        public void FileStateScanStarted()
        {
            //Do nothing
        }

        /// <summary>
        /// Files the state scan finished.
        /// </summary>
        public void FileStateScanFinished()
        {
            //Do nothing
         }
        #endregion
        #region RegistryScan
        /// <summary>
        /// Registries the state scan started.
        /// </summary>
        public void RegistryStateScanStarted()
        {

            //Nothing to do here
        }

        /// <summary>
        /// Registries the state created.
        /// </summary>
        /// <param name="state">The state.</param>
        public void RegistryStateCreated(RegistryKeyState state)
        {
            // Of the scan callbacks in these regions, only registry key states are forwarded. The
            // others have empty bodies.
            InvokeRegistryStateCreated(state);
        }

        /// <summary>
        /// Registries the state scan finished.
        /// </summary>
        public void RegistryStateScanFinished()
        {
            //Nothing to do here
        }/// <summary>
        /// Registries the state scan started.
        /// </summary>
        public void RegistryDataScanStarted()
        {
            //Nothing to do here
        }
        #endregion

        #region File Content Scan

        /// <summary>
        /// Occurs before senseless filestate is deleted
        /// </summary>
        /// <param name="filecontent">FileContentState, that contains offset and length</param>
        public void ChangingFileContent(FileContentState filecontent, long offset)
        {
            // filecontent must not be null. This reports a fixed PercentDone of 1 with the given
            // offset. The constructor takes percentDone before currentOffset.
            TracesDeletedEventArgs e = new TracesDeletedEventArgs(filecontent.FileState, 1, offset);

            InvokeChangingData(e);
        }
        public void FileContentScanStarted()
        {
        }

        #endregion

        #region RegistryData Scan
        /// <summary>
        /// Registries the state created.
        /// </summary>
        /// <param name="state">The state.</param>
        public void RegistryDataStateCreated(RegistryDataState state)
        {
        }
        public void FileContentScanFinished()
        {
            // Nothing to do here
        }

        /// <summary>
        /// Registries the scan finished.
        /// </summary>
        public void RegistryDataScanFinished()
        {
        }
        #endregion
        /// <summary>
        /// Disks the scan finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void DiskScanFinished(object sender, EventArgs e)
        {
            InvokeActionFinished(ActionStep.READING_DISK_INFORMATION);
        }
        /// <summary>
        /// Disks the scan started.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void DiskScanStarted(object sender, EventArgs e)
        {
            InvokeActionStarted(ActionStep.READING_DISK_INFORMATION);
        }

		/// <summary>
		/// Invokes the scanning for file pattern.
		/// </summary>
		/// <param name="filePattern">The file pattern.</param>
		/// <param name="count">The count.</param>
		/// <param name="offset">The offset.</param>
		public void InvokeScanningForFilePattern(CFilePattern filePattern, int count, int offset)
		{
			// A null pattern is ignored: it is not counted as a search and nothing is printed.
			if (filePattern == null)
			{
				return;
			}

			_scanStatus.NumberOfPerformedSeaches++;

			// Only the first regex is used, because the loop stops after one item. With no
			// regexes, the previous AdditionalInfo remains.
			foreach (var regex in filePattern.FileRegexes)
			{
				_scanStatus.AdditionalInfo = regex;
				break;
			}

			// Only the first parent directory's category name is used. Its Category must not be
			// null. With an empty list, the previous ApplicationName remains.
			foreach (var directoryPattern in filePattern.ParentDirectories)
			{
				_scanStatus.ApplicationName = directoryPattern.Category.Name;
				break;
			}

			PrintStatus();
		}

		/// <summary>
		/// Invokes the scanning for registry pattern.
		/// </summary>
		/// <param name="registryPattern">The registry pattern.</param>
		public void InvokeScanningForRegistryPattern(CRegistryPattern registryPattern)
		{

			// A pattern without a category is skipped entirely and not counted. This path never
			// prints the status.
			if (registryPattern == null || registryPattern.Category == null)
			{
				return;
			}
			_scanStatus.NumberOfPerformedSeaches++;
			_scanStatus.ApplicationName = registryPattern.Category.Name;
			// The Id's string form follows the colon directly, with no space.
			_scanStatus.AdditionalInfo = "Registry Key Id :" + registryPattern.Id;
		}

        /// <summary>
        /// Invokes the scanning for file content.
        /// </summary>
        /// <param name="fileContentPattern">Content of the file pattern.</param>
        /// <param name="count">The count.</param>
        /// <param name="offset">The offset.</param>
		public void InvokeScanningForFileContent(CFileContentPattern fileContentPattern, int count, int offset)
		{
			// fileContentPattern must not be null; only its parent pattern is null-checked.
			InvokeScanningForFilePattern(fileContentPattern.ParentFilePattern, count, offset);

			// Prints even when the parent pattern is null, in which case it shows the previous
			// status unchanged.
			PrintStatus();
		}

        /// <summary>
        /// Prints the status.
        /// </summary>
		private void PrintStatus()
		{
			Console.WriteLine("Application: " + ScanStatus.ApplicationName);
			Console.WriteLine("Info       : " + ScanStatus.AdditionalInfo);
			Console.WriteLine("Scan No.   : " + ScanStatus.NumberOfPerformedSeaches);
			Console.WriteLine("----");
		}

        /// <summary>
        /// Invokes the scanning for registry data.
        /// </summary>
        /// <param name="registryDataPattern">registryDataPattern</param>
        /// <param name="count">Number of processed elements</param>
        /// <param name="offset">Processed elements + unprocessed elements</param>
		public void InvokeScanningForRegistryData(CRegistryDataPattern registryDataPattern, int count, int offset)
		{
			// registryDataPattern must not be null. Only its parent key is reported, and count and
			// offset are not passed on.
			InvokeScanningForRegistryPattern(registryDataPattern.ParentRegistryKey);
		}
    }
}
