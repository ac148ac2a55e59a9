using System.Collections.Generic;

namespace WashAndGo.Api
{
    /// <summary>
    /// What the cleaning layer keeps between runs: the applications and categories the user left out
    /// of cleaning. It is stored within the program's settings (WAndGoApiSettings), which App hands
    /// on as Current.
    /// </summary>
    public class Settings
    {
        public static Settings Current { get; set; } = new Settings();

        public List<long> BlacklistedIds { get; set; } = new List<long>();
    }
}
