/*
 * Backup contract: files are queued as FileInfo tasks, URI pairs or FileState items for a group,
 * then RunBackup compresses them under an optional user password, reporting progress through
 * SevenZip event args; afterwards the saved and failed file lists can be read.
 */
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using SevenZip;
using System;
using System.Collections.Generic;

namespace ChuckCore.Perform.BackupTool {
	public interface IBackup {
		event EventHandler<FileNameEventArgs> FileCompressionStarted;
		event EventHandler<ProgressEventArgs> Compressing;
		event EventHandler<System.EventArgs> CompressionFinished;
		List<FileState> FilesToBeSaved { get; set; }
		CGroup BackupGroup { get; set; }
		List<string> GetListOfFilesToBeSaved();
		List<string> GetListOfFailedFiles();
		string UserDefinedPassword { get; set; }

		void AddBackupTask(System.IO.FileInfo file);
		/// <summary>
		/// maxFileSizeInByte is measured in bytes, and dobackup defaults to true.
		/// </summary>
		void RunBackup(long maxFileSizeInByte, bool dobackup=true);
		void AddFile(System.Uri file, System.Uri backupFile, bool addFileToRootDirectoryInZipFile = false);
		void Abort();
	}
}
