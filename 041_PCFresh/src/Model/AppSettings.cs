/*
 * Adds the CBActivated flag to the base settings, with a Load that hides the base one and passes
 * AppSettings to the generic loader so callers get a typed result.
 */
using AbCommons.Models;

namespace PCFresh.Model
{
    public class AppSettings : BaseSettings
    {
        public bool CBActivated { get; set; }

        public static new AppSettings Load(string filePath)
        {
            return BaseSettings.Load<AppSettings>(filePath);
        }
    }
}
