/*
 * Holds shared file and resource names, and builds folder paths under the Obrotia company folder.
 * Those folders sit in either the machine-wide application data folder or the current user's local
 * application data folder.
 */
using System;
using System.IO;

namespace VelroRix.Helper
{
    public class PathHelper
    {
        public const string AbLauncherExecutable = "AbLauncher.exe";
        public const string DefaultBoxShotUri = "pack://application:,,,/VelroRix;component/Resources/Images/Boxshot.png";
        /// <summary>
        /// ConfigFileWatcher uses this both as its filter and in its Program\config suffix check.
        /// </summary>
        public const string ConfigFileName = "config";

        public const string CompanyName = "Obrotia";
        /// <summary>
        /// Folder names for the install, its backup and its download. ZipUpdateWatcher matches the
        /// same values as literal strings.
        /// </summary>
        public const string Program = "Program";
        public const string Backup = "Backup";
        public const string Download = "Download";

        /// <summary>
        /// Passing null returns the shared company root, for example ProgramData\Obrotia. Passing
        /// "Foo" returns ProgramData\Obrotia\Foo.
        /// </summary>
        public static string GetObrotiaProgramDataFolder(string program = null)
        {
            if (program == null)
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName);

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName, program);
        }

        /// <summary>
        /// Same as the ProgramData variant but per user. For example, null gives
        /// LocalAppData\Obrotia and "Foo" gives LocalAppData\Obrotia\Foo.
        /// </summary>
        public static string GetObrotiaLocalAppDataFolder(string name = null)
        {
            if (name == null)
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName);

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName, name);
        }
    }
}
