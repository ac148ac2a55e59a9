using System.ComponentModel;
using System.Diagnostics;
using AbCommons.Helper;

namespace GuiUtils
{
    public static class Helper
    {
        public enum WindowsVersion
        {
            Unknown,
            WindowsVista,
            Windows7,
            Windows8,
            Windows10,
            Windows11
        }

        /// <summary>
        /// Starts a program, or opens a file or folder with its program; null when that fails.
        /// </summary>
        public static Process CreateProcess(string fileName, string arguments = null)
        {
            try
            {
                return Process.Start(new ProcessStartInfo(fileName, arguments ?? string.Empty) { UseShellExecute = true });
            }
            catch (Win32Exception)
            {
                return null;
            }
        }

        public static WindowsVersion GetOSVersion()
        {
            switch (WindowsVersionHelper.Version)
            {
                case AbCommons.Helper.WindowsVersion.Vista: return WindowsVersion.WindowsVista;
                case AbCommons.Helper.WindowsVersion.Win7: return WindowsVersion.Windows7;
                case AbCommons.Helper.WindowsVersion.Win8:
                case AbCommons.Helper.WindowsVersion.Win8_1: return WindowsVersion.Windows8;
                case AbCommons.Helper.WindowsVersion.Win11: return WindowsVersion.Windows11;
                case AbCommons.Helper.WindowsVersion.Unknown: return WindowsVersion.Unknown;
                default: return WindowsVersion.Windows10;
            }
        }
    }
}
