using System;
using System.Runtime.InteropServices;

namespace AbDriveScan
{
    /// <summary>
    /// The browser's URL history (the shell's UrlHistory COM object, Windows only).
    /// </summary>
    public static class UrlHistoryWrapperClass
    {
        [ComImport, Guid("AFA0DC11-C313-11D0-831A-00C04FD5AE38"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IUrlHistoryStg2
        {
            // IUrlHistoryStg's methods, in their slots; only ClearHistory is called.
            void AddUrl(string url, string title, int flags);
            void DeleteUrl(string url, int flags);
            void QueryUrl(string url, int flags, IntPtr entry);
            void BindToObject(string url, ref Guid riid, IntPtr ppvOut);
            IntPtr EnumUrls();
            void AddUrlAndNotify(string url, string title, int flags, int writeHistory, IntPtr poctNotify, IntPtr punkISFolder);
            void ClearHistory();
        }

        [ComImport, Guid("3C374A40-BAE4-11CF-BF7D-00AA006946EE")]
        private class UrlHistory
        {
        }

        /// <summary>Removes every entry of the URL history.</summary>
        public static void ClearEntrieList()
        {
            var history = (IUrlHistoryStg2)new UrlHistory();
            try
            {
                history.ClearHistory();
            }
            finally
            {
                Marshal.ReleaseComObject(history);
            }
        }
    }
}
