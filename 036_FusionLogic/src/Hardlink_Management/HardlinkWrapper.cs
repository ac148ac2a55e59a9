using System;
using System.IO;
using System.Runtime.InteropServices;
using AbLog.Interfaces;
using Microsoft.Win32.SafeHandles;

namespace FusionLogic.Hardlink_Management
{
    /// <summary>
    /// What the file system tells of a file: its link count above all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BY_HANDLE_FILE_INFORMATION
    {
        public uint FileAttributes;
        public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
        public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
        public uint VolumeSerialNumber;
        public uint FileSizeHigh;
        public uint FileSizeLow;
        public uint NumberOfLinks;
        public uint FileIndexHigh;
        public uint FileIndexLow;
    }

    /// <summary>
    /// Creates, counts and removes hard links: through kernel32 on Windows, elsewhere through
    /// Mono's POSIX library (Mono.Posix in Mono's GAC), chosen at run time.
    /// </summary>
    public class HardlinkWrapper
    {
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        // Loaded by name, so that the library builds without Mono installed.
        private const string UnixFileInfoType = "Mono.Unix.UnixFileInfo, Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        private IAbLog log;

        public HardlinkWrapper(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// True when the file has more than one name.
        /// </summary>
        public bool IsHardlink(string path)
        {
            return GetFileInfo(path).NumberOfLinks > 1;
        }

        /// <summary>
        /// All fields stay 0 when the file can't be read, so NumberOfLinks is 0 for a missing file.
        /// Away from Windows only NumberOfLinks is filled.
        /// </summary>
        public BY_HANDLE_FILE_INFORMATION GetFileInfo(string path)
        {
            BY_HANDLE_FILE_INFORMATION info = new BY_HANDLE_FILE_INFORMATION();
            try
            {
                if (IsWindows)
                {
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        GetFileInformationByHandle(stream.SafeFileHandle, out info);
                    }
                }
                else
                {
                    info.NumberOfLinks = (uint)UnixFile(path).LinkCount;
                }
            }
            catch (Exception e)
            {
                log.Debug("No file information for " + path + " - " + e.Message);
            }
            return info;
        }

        /// <summary>
        /// Gives the existing file the further name newLink; false when that fails.
        /// </summary>
        public bool CreateHardlink(string newLink, string existingFile)
        {
            if (IsWindows)
            {
                return CreateHardLink(newLink, existingFile, IntPtr.Zero);
            }
            try
            {
                UnixFile(existingFile).CreateLink(newLink);
                return true;
            }
            catch (Exception e)
            {
                log.Error("Hardlink " + newLink + " to " + existingFile + " failed - " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes one name of a file; its data stays while another name is left.
        /// </summary>
        public bool RemoveHardlink(string path)
        {
            if (IsWindows)
            {
                return DeleteFile(path);
            }
            UnixFile(path).Delete();
            return true;
        }

        private static dynamic UnixFile(string path)
        {
            return Activator.CreateInstance(Type.GetType(UnixFileInfoType, true), path);
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateHardLink(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool DeleteFile(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(SafeFileHandle hFile, out BY_HANDLE_FILE_INFORMATION lpFileInformation);
    }
}
