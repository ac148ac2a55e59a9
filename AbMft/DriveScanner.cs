using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbMft.FileSystemScanner;

namespace AbMft
{
    /// <summary>
    /// Lists every file and folder of a drive. Reading a volume's file table needs raw access on
    /// Windows; a walk of the drive's folders gives the same entries, names, sizes and types.
    /// </summary>
    public class DriveScanner
    {
        /// <summary>
        /// The entries of every ready drive, or of the NTFS drives only.
        /// </summary>
        public List<FileEntry> ScanAll(bool onlyNtfs)
        {
            NtfsScanner ntfsScanner = new NtfsScanner();
            return DriveInfo.GetDrives()
                .Where(d => d.IsReady && (!onlyNtfs || ntfsScanner.IsNtfs(d.Name)))
                .SelectMany(d => ScanEnumerable(d.Name))
                .ToList();
        }

        /// <summary>
        /// A drive letter such as "c" stands for "c:\"; any other value is the drive's root folder
        /// itself (such as "C:\" or a mount point like "/").
        /// </summary>
        public IEnumerable<FileEntry> ScanEnumerable(string drive)
        {
            return Walk(RootOf(drive));
        }

        internal static string RootOf(string drive)
        {
            return drive.Length == 1 && char.IsLetter(drive[0]) ? drive + ":\\" : drive;
        }

        /// <summary>
        /// Folders that can't be read are passed over. A folder that is a junction or link is listed
        /// but not entered, so that no file is listed twice.
        /// </summary>
        internal static IEnumerable<FileEntry> Walk(string root)
        {
            Stack<DirectoryInfo> folders = new Stack<DirectoryInfo>();
            folders.Push(new DirectoryInfo(root));
            while (folders.Count > 0)
            {
                FileSystemInfo[] items;
                try
                {
                    items = folders.Pop().GetFileSystemInfos();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    continue;
                }

                foreach (FileSystemInfo item in items)
                {
                    FileEntry entry;
                    try
                    {
                        entry = ToEntry(item);
                    }
                    catch (IOException)
                    {
                        // e.g. a link whose target is gone
                        continue;
                    }
                    if (entry.FileType == FileEntryType.Directory && !item.Attributes.HasFlag(FileAttributes.ReparsePoint))
                    {
                        folders.Push((DirectoryInfo)item);
                    }
                    yield return entry;
                }
            }
        }

        private static FileEntry ToEntry(FileSystemInfo item)
        {
            FileInfo file = item as FileInfo;
            long size = file == null ? 0 : file.Length;
            return new FileEntry
            {
                Name = item.Name,
                FullPath = item.FullName,
                RealSize = size,
                AllocatedSize = size,
                FileType = file == null ? FileEntryType.Directory : FileEntryType.File
            };
        }
    }
}
