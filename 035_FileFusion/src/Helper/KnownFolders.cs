using System;
using System.Runtime.InteropServices;

namespace FileFusion.Helper
{
    public enum KnownFolder
    {
        Desktop,
        Downloads,
        Music,
        Pictures,
        Videos
    }

    /// <summary>
    /// The Windows known folders of the user (shell32 SHGetKnownFolderPath): Windows only.
    /// </summary>
    public static class KnownFolders
    {
        private const uint DontVerify = 0x4000;
        private const uint DefaultPath = 0x400;

        private static readonly Guid[] Ids =
        {
            new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641"),
            new Guid("374DE290-123F-4565-9164-39C4925E467B"),
            new Guid("4BD8D571-6D19-48D3-BE97-422220080E43"),
            new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB"),
            new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC")
        };

        /// <summary>
        /// The folder's default path, whether or not it exists.
        /// </summary>
        public static string GetDefaultPath(KnownFolder folder)
        {
            int result = SHGetKnownFolderPath(Ids[(int)folder], DontVerify | DefaultPath, IntPtr.Zero, out IntPtr path);
            if (result != 0)
            {
                throw new ExternalException("The known folder " + folder + " can't be found", result);
            }
            try
            {
                return Marshal.PtrToStringUni(path);
            }
            finally
            {
                Marshal.FreeCoTaskMem(path);
            }
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid id, uint flags, IntPtr token, out IntPtr path);
    }
}
