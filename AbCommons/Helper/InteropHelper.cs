using System;
using System.Runtime.InteropServices;

namespace AbCommons.Helper
{
    public static class InteropHelper
    {
        /// <summary>
        /// Adds the folder to the places Windows looks for the native libraries the program loads. Elsewhere the
        /// loader searches LD_LIBRARY_PATH, which the caller passes, so nothing is to be done.
        /// </summary>
        public static void RegisterLibrariesSearchPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetDllDirectory(path);
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);
    }
}
