using AbCommons.Helper;

namespace AntiBrowserSpyLibrary.Utils
{
    public static class HelpProvider
    {
        /// <summary>
        /// True inside a designer, where no browser is looked at.
        /// </summary>
        public static bool IsDesign => DebugHelper.IsDesignTime();
    }
}
