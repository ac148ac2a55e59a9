/*
 * Reads the combined size of the recycle bins through SHQueryRecycleBin, passing a null root path
 * so all drives are counted, and picks the struct layout by process bitness.
 */
using System;
using System.Runtime.InteropServices;
using ChuckCore.Perform;

namespace ChuckCore.Helpers
{
    public class RecycleBin
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHQueryRecycleBin(
            [MarshalAs(UnmanagedType.LPTStr)] string pszRootPath,
            ref SHQUERYRBINFO pSHQueryRBInfo);

        /// <summary>
        /// Pack = 1 puts the 64-bit size directly after the 4-byte cbSize with no padding; this
        /// layout is used in 32-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct SHQUERYRBINFO
        {
            public int cbSize;
            public UInt64 i64Size;
            public UInt64 i64NumItems;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHQueryRecycleBin")]
        private static extern int SHQueryRecycleBin64(
            [MarshalAs(UnmanagedType.LPTStr)] string pszRootPath,
            ref SHQUERYRBINFO64 pSHQueryRBInfo);

        /// <summary>
        /// Default alignment pads cbSize so the 64-bit fields fall on 8-byte boundaries; this
        /// layout is used when IntPtr.Size is 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHQUERYRBINFO64
        {
            public int cbSize;
            public UInt64 i64Size;
            public UInt64 i64NumItems;
        }

        public long GetSize()
        {
            if (IntPtr.Size == 8)
            {
                var rbInfo64 = new SHQUERYRBINFO64();
                // cbSize must hold the struct's marshalled size before the call.
                rbInfo64.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO64));
                var r = SHQueryRecycleBin64(null, ref rbInfo64);
                // A zero result returns the byte size; any other return value is passed back in
                // place of a size.
                return r == 0 ? (long)rbInfo64.i64Size : r;
            }
            var rbInfo = new SHQUERYRBINFO();
            rbInfo.cbSize = Marshal.SizeOf(rbInfo.GetType());
            var i = SHQueryRecycleBin(null, ref rbInfo);
            return i == 0 ? (long)rbInfo.i64Size : i;
        }

        public int GetCount()
        {
            return 1;
        }
    }
}
