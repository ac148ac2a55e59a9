/*
 * Wraps the AbMft scanners to list file-system entries for all drives, one drive or one folder,
 * with variants that keep only entries of type File. Drive-wide listings go through DriveScanner
 * and folder listings through NtfsScanner. The folder file variant falls back to a filtered
 * drive-wide listing when the NtfsScanner call throws.
 */
using AbMft;
using FileSystemScanner = AbMft.FileSystemScanner;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionLogic.Helper
{
    public class MftHelper
    {
        private DriveScanner mftScanner;
        private NtfsScanner ntfsScanner;

        public MftHelper()
        {
            this.mftScanner = new DriveScanner();
            this.ntfsScanner = new NtfsScanner();
        }

        public List<FileSystemScanner.FileEntry> ScanAllEntries()
        {
            return this.mftScanner.ScanAll(true);
        }

        public List<FileSystemScanner.FileEntry> ScanAllFileEntries()
        {
            return FilterForOnlyFiles(this.mftScanner.ScanAll(true));
        }

        public List<FileSystemScanner.FileEntry> ScanDriveEntries(string drive)
        {
            return this.mftScanner.ScanEnumerable(drive).ToList();
        }

        public List<FileSystemScanner.FileEntry> ScanDriveFileEntries(string drive)
        {
            return FilterForOnlyFiles(this.mftScanner.ScanEnumerable(drive).ToList());
        }

        public List<FileSystemScanner.FileEntry> ScanFolderEntries(string folderPath)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);
            // Passes the root path, e.g. C:\ for C:\Data, together with the full folder path.
            string drivePath = di.Root.FullName;
            return ntfsScanner.Scan(drivePath, folderPath);
        }

        public List<FileSystemScanner.FileEntry> ScanFolderFileEntries(string folderPath)
        {
            DirectoryInfo di = new DirectoryInfo(folderPath);
            // Here only the drive letter is kept, e.g. C, and the next call cuts the first two
            // characters off the folder, so C:\Data becomes \Data.
            string currentDrive = di.Root.FullName.Substring(0,1);
            try
            {
                return FilterForOnlyFiles(ntfsScanner.Scan(currentDrive, folderPath.Substring(2, folderPath.Length - 2)));
            }
            catch (Exception)
            {
                //Could not access ntfs filesystem directly
                string folderPrefix = folderPath.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                // Any exception lands here, and the whole drive is listed and filtered by path
                // prefix. The separator appended to the prefix keeps C:\Data from also matching
                // C:\Database, and the match ignores case.
                return ScanDriveFileEntries(currentDrive).Where(s => s.FullPath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase)).ToList(); ;
            }
        }

        private List<FileSystemScanner.FileEntry> FilterForOnlyFiles(List<FileSystemScanner.FileEntry> entries)
        {
            return entries.Where(x => x.FileType == FileEntryType.File).ToList();
        }
    }
}
