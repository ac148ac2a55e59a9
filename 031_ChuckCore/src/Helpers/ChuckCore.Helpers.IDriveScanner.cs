/*
 * Contract for a disposable drive scanner that scans the given disk states, raises start, finish
 * and file-count events, and then answers file and directory queries per drive letter.
 */
using System;
using System.Collections.Generic;
using AbDriveScan.EventArgs;
using ChuckCore.Model;

namespace ChuckCore.Helpers {
	internal interface IDriveScanner : IDisposable {
		event EventHandler<System.EventArgs> ScanStarted;
		event EventHandler<System.EventArgs> ScanFinished;
		event Action<CreatingDatabaseEventArgs> NumberOfFilesScannedChanged;

		void ScanDrives(List<DiskState> diskStates);
		void DiscardResults();
		IEnumerable<string> GetAllFilesInDirectory(char driveLetter, string repalcedDirectoryRegex, string replacedFileRegex);
		IEnumerable<string> GetScannedDirectories(char driveLetter, string replacedSearchString);
		/// <summary>
		/// Abort stops a running scan, while DiscardResults drops what a scan has produced.
		/// </summary>
		void Abort();
	}
}
