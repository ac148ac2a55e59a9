/*
 * Holds process-wide constants and the application name; setting the name also derives the default
 * backup directory.
 */
using System;
using System.IO;

namespace ChuckCore.Helpers
{
    public static class GlobalVariables
    {
        #region Globale Variablen

        public const string BACKUP_ARCHIVE_PASSWD = "BACKUP_ARCHIVE_PASSWD";
		private static string _applicationName;
		private static string _backupsDefaultDirectory;
		public static string BackupsDefaultDirectory
		{
			get { return _backupsDefaultDirectory; }
		}

        internal static string ApplicationName
        {
			get { return _applicationName; }
        	// BackupsDefaultDirectory stays null until this setter runs; for name "App" it becomes
        	// LocalApplicationData joined with a fixed folder name, then "App\\backups\\", always
        	// ending in a backslash.
        	set
        	{
				_applicationName = value;
				_backupsDefaultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					"Obrotia" + "\\" + _applicationName + "\\" + "backups" + "\\");
			}
        }
        public const string END_OF_REGISTRY_KEY_TOKEN = "ENDOFREGISTRYKEY";
        public const string BACKUP_FILES_POSTFIX = ".bk";
        #endregion
    }
}
