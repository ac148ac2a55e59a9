using System.Diagnostics;
using System.Net.NetworkInformation;

namespace AbCommons.Helper
{
    public static class InternetHelper
    {
        /// <summary>
        /// True while a network connection is up.
        /// </summary>
        public static bool IsOnline => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Opens the address in the user's default browser.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
