using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using AbLog.Interfaces;

namespace MemoryOptimizer.Helper
{
    /// <summary>
    /// Working-set trimming and the memory status, through the Windows API.
    /// </summary>
    public static class MemoryHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct MemoryStatusEx
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("psapi.dll", SetLastError = true)]
        private static extern bool EmptyWorkingSet(IntPtr process);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);

        /// <summary>
        /// Frees what the program itself no longer uses and hands its working set back to Windows,
        /// e.g. when the window is minimized.
        /// </summary>
        public static void UseMemoryTrick(IAbLog log)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            try
            {
                EmptyWorkingSet(Process.GetCurrentProcess().Handle);
            }
            catch (Exception e)
            {
                log.Error("Working set could not be trimmed: " + e.Message);
            }
        }

        /// <summary>
        /// Empties the working set of one process; false when the process can't be opened.
        /// </summary>
        internal static bool EmptyWorkingSet(Process process)
        {
            return EmptyWorkingSet(process.Handle);
        }

        internal static MemoryStatusEx GetMemoryStatus()
        {
            MemoryStatusEx status = new MemoryStatusEx { dwLength = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            if (!GlobalMemoryStatusEx(ref status))
            {
                throw new InvalidOperationException("GlobalMemoryStatusEx failed: " + Marshal.GetLastWin32Error());
            }
            return status;
        }
    }
}
