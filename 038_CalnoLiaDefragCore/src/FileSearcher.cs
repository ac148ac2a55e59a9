/*
 * Lists the files on a volume. It tries NtfsScanner first; if that throws, or the request is not a
 * whole-volume "*.*" search, it falls back to a stack-based walk using the Win32 FindFirstFile and
 * FindNextFile calls. Both paths return null once the ref cancel flag is set. The walk skips
 * reparse points and unreadable directories, reports progress through the static fileAddedAction
 * and dirReachedEvent, and can be stopped early by a BooleanSwitch or the static stopFlag.
 * getFileNames is a separate recursive walk over DirectoryInfo that appends into a list supplied
 * by the caller.
 */
namespace CalnoLia.DefragCore
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    using AbMft;

    using Microsoft.Win32.SafeHandles;

    /// <summary>Provides static methods for retrieving flat or recursive lists of files and directories on a volume.</summary>
    public class FileSearcher
    {
        /// <summary>
        /// Checked only while queuing subdirectories in the fallback walk. Once set, no further
        /// subdirectories are queued, but directories already on the stack are still listed; the
        /// walk resets it to false when it ends.
        /// </summary>
        public static bool stopFlag;

        public delegate void FileAddedAction(string filePath, int curcount, int maxcount);

        public static event FileAddedAction fileAddedAction;

        public delegate void dirScannedEvent(string dirReached);

        public static event dirScannedEvent dirReachedEvent;

        /// <summary>
        /// Depth-first recursion: the files of dir are added first, then each subdirectory is
        /// walked in turn. A failure listing files or subdirectories skips only that part of that
        /// directory, and cancel is checked only on entry to each call.
        /// </summary>
        public static void getFileNames(System.IO.DirectoryInfo dir, ref List<string> fileList, ref bool cancel)
        {
            if (cancel)
            {
                return;
            }
            int count = 0;
            try
            {
                var fsi = dir.GetFiles();
                count = fsi.Length;
                for (var i = 0; i < count; i++)
                {
                    fileList.Add(fsi[i].FullName);
                }
            }
            catch (Exception)
            {
            }

            try
            {
                var dsi = dir.GetDirectories();
                count = dsi.Length;
                for (var i = 0; i < count; i++)
                {
                    getFileNames(dsi[i], ref fileList, ref cancel);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///   Obtains a list of all file names in a directory and
        ///   any sub-directories below. Note that in addition to
        ///   UnauthorizedAccessException's that may be thrown,
        ///   other exceptions can be received, such as DirectoryNotFoundException
        ///   (due to the asyncronous nature of the enumeration, the directory could be
        ///   deleted, moved, etc. before it is reached in the EnumerateFiles() function.
        /// </summary>
        /// <param name="dir">Root directory to search.</param>
        /// <param name="pattern">Search pattern to match against the names of files in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the SearchOption values that specifies whether the search operation should include all subdirectories or only the current directory.</param>
        /// <param name="bRunningObject"></param>
        public static LinkedList<string> GetFiles(DirectoryInfo dir, string pattern, SearchOption searchOption,
                                                  BooleanSwitch bRunningObject, ref bool cancel)
        {
            try
            {
                // The volume scan lists every file of the drive, so it serves only a search for all
                // files below the root; any other search is sent to the walk below.
                if (pattern != "*.*" || searchOption != SearchOption.AllDirectories)
                {
                    throw new NotSupportedException();
                }
                // Scan is given the root with ":\" removed, e.g. "C:\" becomes "C", and only
                // entries typed RegularFile are kept.
                var m = new NtfsScanner();
                var list = m.Scan(dir.FullName.Replace(@":\",string.Empty));
                // On cancel this returns null, but only after the whole scan has run.
                if (cancel)
                {
                    return null;
                }
                LinkedList<string> files = new LinkedList<string>();

                foreach (var f in list)
                {
                    if (f.FileType==FileSystemScanner.FileType.RegularFile)
                    {
                        files.AddLast(f.FullPath);
                    }
                }
                return files;
            }
            catch (Exception)
            {
                // Demand permission for unmanaged code.
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();

                // Every exception from the scan path, including the NotSupportedException above,
                // lands here, and the Win32 walk runs instead.
                var files = new LinkedList<string>();
                if (dir == null)
                {
                    throw new ArgumentNullException("dir");
                }
                if (pattern == null)
                {
                    throw new ArgumentNullException("pattern");
                }

                var findData = new WIN32_FIND_DATA();
                // Directories waiting to be listed; the last one pushed is listed first, so the
                // walk is depth-first.
                var dirs = new Stack<DirectoryInfo>();
                dirs.Push(dir);

                //temporarily turn off error messages, for inaccessible volumes, etc.
                var oldMode = SetErrorMode(ErrorModes.FailCriticalErrors);
                // Counts directories reached, but only while dirReachedEvent has a subscriber; it
                // never passes 51, so short is enough.
                short counter = 0;
                try
                {
                    while (dirs.Count > 0) //search all subdirectories
                    {
                        if (cancel)
                        {
                            return null;
                        }
                        // Turning the switch off ends the walk and returns the files gathered so
                        // far, whereas cancel returns null.
                        if (bRunningObject.Enabled == false)
                        {
                            //object disposed externally stop this thread
                            break;
                        }
                        dir = dirs.Pop();
                        //security check and ensure this string ends in a slash for concatenation below
                        var s = dir.FullName.Trim();
                        // Reparse points such as junctions and symbolic links are skipped, so the
                        // walk never follows a link into another tree or back into itself.
                        if (string.IsNullOrEmpty(s) || (dir.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)

                        {
                            continue;
                        }
                        var ch = s[s.Length - 1];
                        if (ch != Path.DirectorySeparatorChar && 
                            ch != Path.AltDirectorySeparatorChar)
                        {
                            s += Path.DirectorySeparatorChar;
                        }

                        //add all files/directories
                        SafeFindHandle hFindFile = SecureFindFirstFile(s + pattern, findData);
                        if (dirReachedEvent != null)
                        {
                            // counter is tested before it grows, so the event fires at the 52nd
                            // directory reached and then every 52, passing the path with its
                            // trailing separator.
                            if (counter++ > 50)
                            {
                                counter = 0;
                                dirReachedEvent(s);
                            }
                        }

                        //if path not found, etc. don't throw, just skip this directory
                        if (hFindFile == null || hFindFile.IsInvalid)
                        {
                            // Every error code, access denied and file not found included, ends in
                            // skipping this directory and its subdirectories.
                            int hr = Marshal.GetLastWin32Error();
                            if (hr == ERROR_ACCESS_DENIED)
                            {
                                continue;
                            
                            }
                            if (hr == ERROR_FILE_NOT_FOUND)
                                continue;
                            continue;
                        }

                        try
                        {
                            // Counted per directory and only while a subscriber exists: the
                            // callback fires at the 101st file of a directory and every 101 after,
                            // with -1 counts because no total is known.
                            var fileCounter = 0;
                            // FindFirstFile has already filled findData with the first match, so
                            // the do-while handles it before the first FindNextFile call.
                            do
                            {
                                if (cancel)
                                {
                                    hFindFile.Dispose();
                                    return null;
                                }
                                //add files not directories
                                if ((findData.dwFileAttributes & FileAttributes.Directory) == 0)
                                {
                                    files.AddLast(s + findData.cFileName);
                                    if (fileAddedAction != null)
                                    {
                                        fileCounter++;
                                        if (fileCounter > 100)
                                        {
                                            fileAddedAction(s + findData.cFileName, -1, -1);
                                            fileCounter = 0;
                                        }
                                    }
                                }
                            } while (SecureFindNextFile(hFindFile, findData));

                            // If enumeration stopped for any reason other than running out of
                            // entries, this directory's subdirectories are not queued. The code
                            // read here was left by the last FindNextFile, kept by the import's
                            // SetLastError.
                            if (Marshal.GetLastWin32Error() != ERROR_NO_MORE_FILES)
                            {
                                continue;
                            }
                        }
                        finally
                        {
                            hFindFile.Dispose();
                        }

                        //add subdirectories
                        if (searchOption == SearchOption.AllDirectories)
                        {
                            // Subdirectories come from the managed API, not from the Win32
                            // enumeration above.
                            foreach (var subDir in dir.GetDirectories())
                            {
                                if (cancel)
                                {
                                    return null;
                                }
                                if (stopFlag)
                                {
                                    break;
                                }
                                try
                                {
                                    // Paths of 248 characters or more are skipped, matching the
                                    // Windows limit on directory path length, and so are reparse
                                    // points. An error reading attributes skips just that
                                    // subdirectory.
                                    if (subDir.FullName.Length >= 248 || (File.GetAttributes(subDir.FullName) & FileAttributes.ReparsePoint) != 0)
                                    {
                                        continue;
                                    }
                                    dirs.Push(subDir);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }
                finally
                {
                    //restore old error mode
                    SetErrorMode(oldMode);
                    // Reset in the finally block, so a stop request affects only the walk that was
                    // running.
                    stopFlag = false;
                }

                return files;
            }
        }

        /// <summary>
        /// Returns null instead of throwing, and the caller treats null like an invalid handle.
        /// </summary>
        private static SafeFindHandle SecureFindFirstFile(string s, WIN32_FIND_DATA findData)
        {
            try
            {
                return FindFirstFile(s, findData);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// An exception ends enumeration as false, and the caller's last-error check then decides
        /// whether subdirectories are queued.
        /// </summary>
        private static bool SecureFindNextFile(SafeFindHandle handle, WIN32_FIND_DATA findData)
        {
            try
            {
                return FindNextFile(handle, findData);
            }
            catch (Exception)
            {
            }
            return false;
        }

        //cannot inherit from WIN32_FIND_DATA class because FindFirstFile requires the handle (IntPtr)
        [Serializable]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto), BestFitMapping(false)]
        private class WIN32_FIND_DATA
        {
            /// <summary>
            /// Field order and the 260- and 14-character buffers mirror the native WIN32_FIND_DATA
            /// layout. Being a class, it is passed by reference and reused for every call in a
            /// walk; the file size is split into high and low halves.
            /// </summary>
            public FileAttributes dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)] public string cAlternateFileName;
        }

        /// <summary>
        /// SetLastError lets the walk read the failure code through Marshal.GetLastWin32Error.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "FindFirstFile")]
        private static extern SafeFindHandle FindFirstFile(
            string lpFileName, [In, Out, MarshalAs(UnmanagedType.LPStruct)] WIN32_FIND_DATA lpFindFileData);

        [SuppressUnmanagedCodeSecurity]
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "FindNextFile")]
        private static extern bool FindNextFile(
            SafeFindHandle hndFindFile,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] WIN32_FIND_DATA lpFindFileData);


        /// <summary>
        /// Owns a find handle and closes it with FindClose on release; the private parameterless
        /// constructor lets the marshaler create the instances that FindFirstFile returns.
        /// </summary>
        private sealed class SafeFindHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            [SuppressUnmanagedCodeSecurity]
            [DllImport("kernel32.dll")]
            [ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
            private static extern bool FindClose(IntPtr handle);

            //this is only allowed to be created by FindFirstFile...
            [SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
            private SafeFindHandle() : base(true)
            {
            }

            protected override bool ReleaseHandle()
            {
                return FindClose(handle);
            }
        }

        /// <summary>
        /// Win32 error codes compared against Marshal.GetLastWin32Error in the walk.
        /// </summary>
        const int ERROR_NO_MORE_FILES = 18;
        const int ERROR_ACCESS_DENIED = 5;

        const int ERROR_FILE_NOT_FOUND = 2;

        /// <summary>
        /// Flags for SetErrorMode. Only FailCriticalErrors is used, which suppresses system error
        /// dialogs for inaccessible drives during the walk.
        /// </summary>
        [Flags]
        enum ErrorModes : int
        {
            Default = 0x0,
            FailCriticalErrors = 0x0001,
            NoGpFaultErrorBox = 0x0002,
            NoAlignmentFaultExcept = 0x0004,
            NoOpenFileErrorBox = 0x8000
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern ErrorModes SetErrorMode(ErrorModes mode);
    }
}
