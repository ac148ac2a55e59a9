/*
 * Holds the app's settings: one flag for tray notifications plus whatever BaseSettings provides,
 * with a typed Load for reading them from a file.
 */
using AbCommons.Models;

namespace VelroRix.Model
{
    public class AppSettings : BaseSettings
    {



        #region Static members

        public static AppSettings Load(string filePath)
        {
            // Passing AppSettings as the type argument makes the base loader return this subclass,
            // not the base type.
            return Load<AppSettings>(filePath);
        }

        #endregion



        #region Public members

        /// <summary>
        /// Determines if tray notifications are enabled
        /// </summary>
        public bool AreNotificationsEnabled { get; set; } = true;

        #endregion












    }
}
