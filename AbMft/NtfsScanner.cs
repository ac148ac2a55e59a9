using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbMft.FileSystemScanner;

namespace AbMft
{
    /// <summary>
    /// Tells NTFS drives and lists one folder of a drive, through a walk of its folders (see DriveScanner).
    /// </summary>
    public class NtfsScanner
    {
        public bool IsNtfs(string driveName)
        {
            try
            {
                return string.Equals(new DriveInfo(driveName).DriveFormat, "NTFS", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // no such drive, or not ready
                return false;
            }
        }

        /// <summary>
        /// The entries below a folder of the drive. The folder is given from the drive's root
        /// ("\data" on drive "D") or in full ("D:\data"). Throws DirectoryNotFoundException when
        /// the folder is not there.
        /// </summary>
        public List<FileEntry> Scan(string drive, string folder)
        {
            string path = Path.Combine(DriveScanner.RootOf(drive), folder.TrimStart('\\', '/'));
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
            return DriveScanner.Walk(path).ToList();
        }
    }
}
