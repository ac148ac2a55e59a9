using System.Collections.Generic;
using System.IO;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform.BackupTool;

namespace ChuckCore.Perform {
	public interface IPerformer {
		CleanerNotificationsMediator NotificationMediator { get; }
		List<CPattern> Patterns { get; }
		/// <summary>
		/// Write-only; the value cannot be read back through this interface.
		/// </summary>
		bool DoNotUseSqliteDatabase { set; }
		SystemScanStatus ScanStatus { get; }
		bool UseMemoryDatabaseWhenScanningDrives { set; }
		DirectoryInfo BackupDestionationDirectory { get; set; }
		IBackup LastBackup { get; }

		/// <summary>
		/// Gets or sets the backup destination path
		/// </summary>
		System.Uri BackupDestinationUri { set; }
		/// <summary>
		/// Returns before the work is done; progress and completion arrive through
		/// NotificationMediator.
		/// </summary>
		void ExecuteAsync(object synclock);
		/// <summary>
		/// A null ignoredPatternIds means no pattern is ignored.
		/// </summary>
		void Execute(object synclock, IDictionary<long, bool> ignoredPatternIds = null);
		PatternsScanResult ScanSystemForPatterns(IDictionary<long, bool> ignoredPatternIds = null);
		void ExecuteGroup(object synclock, CGroup cGroup, global::Shredder.Shredder.DeleteMethods deleteMethod = global::Shredder.Shredder.DeleteMethods.FAST, bool dobackup = true);
	    /// <summary>
	    /// FAST (one overwrite pass) is the default delete method, so items are shredded unless the caller asks
	    /// otherwise.
	    /// </summary>
	    void ExecuteGroupWithName(object synclock,string cGroupName, global::Shredder.Shredder.DeleteMethods deleteMethod=global::Shredder.Shredder.DeleteMethods.FAST, IDictionary<long, bool> ignodedPatternIds=null, bool dobackup=true);
		void ExecuteGroupAsync(object synclock, CGroup cGroup, global::Shredder.Shredder.DeleteMethods deleteMethod = global::Shredder.Shredder.DeleteMethods.FAST);
        /// <summary>
        /// Overload with no delete method, so the caller must pass ignoredPatternIds explicitly.
        /// </summary>
        void ExecuteGroupWithName(object syncLock, string groupName, IDictionary<long, bool> ignoredPatternIds, bool dobackup = true);
		/// <summary>
		/// Gets or sets the max backup file size.
		/// </summary>
		/// <value>
		/// The max size of the backup file.
		/// </value>
		long MaxBackupFileSize { get; set; }
		/// <summary>
		/// Gets or sets the backup user defined password.
		/// </summary>
		/// <value>
		/// The backup user defined password.
		/// </value>
		string BackupUserDefinedPassword { get; set; }
		/// <summary>
		/// Stops a running execution; work already deleted is not restored.
		/// </summary>
		void Abort();
	}
}
