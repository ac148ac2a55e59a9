using System.ComponentModel;

namespace AbCommons.Helper
{
    public static class DebugHelper
    {
        /// <summary>
        /// True when the code runs inside a designer rather than in the program.
        /// </summary>
        public static bool IsDesignTime()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }
    }
}
