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

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct SHQUERYRBINFO
        {
            public int cbSize;
            public UInt64 i64Size;
            public UInt64 i64NumItems;
        }

        /// <summary>
        /// Passing a null root queries the recycle bins of all drives. On failure the nonzero
        /// HRESULT is returned instead, so a negative result signals an error rather than a size.
        /// </summary>
        public long GetSize()
        {
            var rbInfo = new SHQUERYRBINFO();
            // The API requires cbSize to hold the struct size, and Pack = 1 affects that size.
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
