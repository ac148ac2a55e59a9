/*
 * Holds the application's settings in static members backed by one SettingsKeeper. These include
 * the interface language, per-file passwords in an encrypted file under local application data,
 * user file-type groups, NTFS disk check results, autostart and a few on/off flags. Language,
 * passwords, file types and NTFS disks are each read once on first access and then cached in a
 * static field. The Save methods and setters write changes back. Instance properties forward to
 * the static ones, so both routes read and write the same stored keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using AbCommons.Collections;
using AbCommons.Helper;

namespace Backup
{
    public class Settings
    {
        /// <summary>
        /// This initializer reads ApplicationName, a property that returns a literal, so the field
        /// order does not matter here.
        /// </summary>
        private static AbSettingsKeeper.SettingsKeeper s_settings = new AbSettingsKeeper.SettingsKeeper(AbSettingsKeeper.Managers.ManagerType.RAMOnly, ApplicationName, true);
        public static AbSettingsKeeper.SettingsKeeper SettingsKeeper { get { return s_settings; } set { s_settings = value; } }


        /* languages */

        public static string ApplicationName { get { return "ObrotiaBackup"; } }
        private static AbFlexTrans.AbFlexTrans m_aft = new AbFlexTrans.AbFlexTrans();
        private static AbFlexTrans.LanguageInfo s_language = null;
        /// <summary>
        /// The first read looks up the stored language name and falls back to the library's
        /// automatic guess when no language matches. A new value is stored and reloaded only when
        /// its FileName differs from the current one.
        /// </summary>
        public static AbFlexTrans.LanguageInfo Language
        {
            get
            {
                if (s_language == null)
                {
                    s_language = GetLanguages(SettingsKeeper.GetValue<string>("Language", ""));
                    if (s_language == null)
                        s_language = m_aft.GetBestLanguageAutoGuess();
                }
                return s_language;
            }
            set
            {
                if (s_language == null || s_language.FileName != value.FileName)
                {
                    s_language = value;
                    Settings.SettingsKeeper.SetEntry("Language", value.LanguageName);
                    App.CurrentLanguage.Load();
                }
            }
        }
        /// <summary>
        /// Returns the last language with exactly this name, or null if none matches; the Language
        /// getter relies on that null to trigger its fallback.
        /// </summary>
        public static AbFlexTrans.LanguageInfo GetLanguages(string languagename)
        {
            AbFlexTrans.LanguageInfo result = null;

            foreach (AbFlexTrans.LanguageInfo lang in m_aft.AllLanguages.ToArray())
            {
                if (lang.LanguageName == languagename)
                {
                    result = lang;
                }
            }

            return result;
        }
        public static AbFlexTrans.LanguageInfo[] GetLanguages()
        {
            return m_aft.AllLanguages.ToArray();
        }


        /* Passwords */

        private static SerializableDictionary<string, string> s_passwords = null;
        /// <summary>
        /// Loaded once. The file is copied into memory in 1 KB chunks, decrypted and read as UTF-8
        /// XML. Any failure, including a missing file, leaves xmlData null, so the cache starts as
        /// an empty dictionary.
        /// </summary>
        static SerializableDictionary<string, string> passwords
        {
            get
            {
                if (s_passwords == null)
                {
                    string xmlData = null;
                    try
                    {
                        AESCrypter aes = new AESCrypter(null);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (FileStream fs = File.OpenRead(s_passwordFile))
                            {
                                int read = 0;
                                do
                                {
                                    byte[] buffer = new byte[1024];
                                    read = fs.Read(buffer, 0, buffer.Length);
                                    ms.Write(buffer, 0, read);
                                }
                                while (read > 0);
                            }

                            xmlData = Encoding.UTF8.GetString(aes.Decrypt(ms.ToArray()));
                        }
                    }
                    catch { }

                    if (string.IsNullOrWhiteSpace(xmlData))
                        s_passwords = new SerializableDictionary<string, string>();
                    else
                        s_passwords = (SerializableDictionary<string, string>)SerializationHelper.Deserialize(typeof(SerializableDictionary<string, string>), xmlData);
                }
                return s_passwords;
            }
        }
        /// <summary>
        /// The path is built from local application data, the application name and the Windows user
        /// name, so each user has a separate file.
        /// </summary>
        static string s_passwordFile = String.Format(@"{0}\Abelssoft\{1}\{2}.pwds",
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName, Environment.UserName);
        /// <summary>
        /// The whole dictionary is written again on each change. File.Encrypt then applies NTFS
        /// file encryption on top of the AES layer, and any failure of that step is ignored.
        /// </summary>
        static void savePasswords()
        {
            AESCrypter aes = new AESCrypter(null);
            File.Delete(s_passwordFile);
            using (FileStream fs = File.Create(s_passwordFile))
            {
                string xml = SerializationHelper.Serialize(passwords);
                byte[] data = aes.Encrypt(Encoding.UTF8.GetBytes(xml));
                fs.Write(data, 0, data.Length);
            }
            try
            {
                File.Encrypt(s_passwordFile);
            }
            catch { }
        }
        /// <summary>
        /// Keys are lower-cased on every access, so file names match regardless of case.
        /// </summary>
        public static bool HasPassword(string filename)
        {
            return passwords.ContainsKey(filename.ToLower());
        }
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown file, so callers check
        /// HasPassword first.
        /// </summary>
        public static string GetPassword(string filename)
        {
            return passwords[filename.ToLower()];
        }
        public static void SetPassword(string filename, string password)
        {
            passwords[filename.ToLower()] = password;
            savePasswords();
        }


        /* FILETYPES */

        private static List<FileType> s_filetypes = null;
        /// <summary>
        /// If the stored text fails to deserialize, an empty list takes its place and is saved at
        /// once, so the next start reads that list.
        /// </summary>
        public static List<FileType> FILE_TYPES
        {
            get
            {
                if (s_filetypes == null)
                {
                    string stringDefaultFileTypes = Settings.SettingsKeeper.GetValue("FILE_TYPES", "");
                    try
                    {
                        s_filetypes = (List<FileType>)SerializationHelper.Deserialize(typeof(List<FileType>), stringDefaultFileTypes);
                    }
                    catch
                    {
                        s_filetypes = new List<FileType>();
                        Settings.SaveFileTypes();
                    }
                }
                return s_filetypes;
            }
        }
        /// <summary>
        /// Does nothing until the list has been loaded, so an untouched stored value is never
        /// overwritten.
        /// </summary>
        public static void SaveFileTypes()
        {
            if (s_filetypes != null)
            {
                string value = SerializationHelper.Serialize(FILE_TYPES);
                Settings.SettingsKeeper.SetEntry("FILE_TYPES", value);
            }
        }


        /* NTFS */

        public class NtfsDisk
        {
            public string VolumeSerialNumber { get; set; }

            public bool IsOk { get; set; }
        }


        private static List<NtfsDisk> s_ntfsdisks = null;
        /// <summary>
        /// Records, by volume serial, whether an NTFS volume passed its disk check. It loads the
        /// same way as FILE_TYPES, falling back to an empty saved list when deserialization fails.
        /// </summary>
        public static List<NtfsDisk> NTFS_DISKS
        {
            get
            {
                if (s_ntfsdisks == null)
                {
                    string buffer = Settings.SettingsKeeper.GetValue("NTFS_DISKS", "");
                    try
                    {
                        s_ntfsdisks = (List<NtfsDisk>)SerializationHelper.Deserialize(typeof(List<NtfsDisk>), buffer);
                    }
                    catch
                    {
                        s_ntfsdisks = new List<NtfsDisk>();
                        Settings.SaveNtfsDisks();
                    }
                }
                return s_ntfsdisks;
            }
        }
        public static void SaveNtfsDisks()
        {
            if (s_ntfsdisks != null)
            {
                string value = SerializationHelper.Serialize(s_ntfsdisks);
                Settings.SettingsKeeper.SetEntry("NTFS_DISKS", value);
            }
        }

        /* Autostart */

        public static bool Autostart
        {
            get
            {
                return SettingsKeeper.GetValue("Autostart", false);
            }
            // Writes only when the value changes. Turning it on creates a scheduled logon task
            // that runs this executable with -minimized, and turning it off removes that task by
            // name.
            set
            {
                if (value != Autostart)
                {
                    SettingsKeeper.SetEntry("Autostart", value);
                    if (value)
                        new ScheduleTasks.ScheduleTask(Application.ExecutablePath, "ObrotiaBackupStart", "-minimized").CreateLogonTask();
                    else
                        ScheduleTasks.ScheduleTask.RemoveJobFromScheduler("ObrotiaBackupStart");
                }
            }
        }

        /* Display Backup Failes */

        public static bool DISPLAY_BACKUP_FAILS
        {
            get
            {
                return false;
            }
            set
            {
                Settings.SettingsKeeper.SetEntry("DISPLAY_BACKUP_FAILS", value);
            }
        }
        /// <summary>
        /// The instance properties from here on only forward to their static counterparts.
        /// </summary>
        public bool DisplayBackupFails
        {
            get
            {
                return DISPLAY_BACKUP_FAILS;
            }
            set
            {
                DISPLAY_BACKUP_FAILS = value;
            }
        }

        /* Compression */

        public static bool COMPRESSION
        {
            get
            {
                // Compression, update checks and graphics each default to true when no value is
                // stored.
                return Settings.SettingsKeeper.GetValue("COMPRESSION", true);
            }
            set
            {
                Settings.SettingsKeeper.SetEntry("COMPRESSION", value);
            }
        }
        public bool Compression
        {
            get
            {
                return COMPRESSION;
            }
            set
            {
                COMPRESSION = value;
            }
        }

        /* Auto updates */

        public static bool UPDATECHECK
        {
            get
            {
                return Settings.SettingsKeeper.GetValue("UPDATECHECK", true);
            }
            set
            {
                Settings.SettingsKeeper.SetEntry("UPDATECHECK", value);
            }
        }
        public bool UpdateCheck
        {
            get
            {
                return UPDATECHECK;
            }
            set
            {
                UPDATECHECK = value;
            }
        }

        /* Graphic */

        public static bool GRAPHIC
        {
            get
            {
                return Settings.SettingsKeeper.GetValue("GRAPHIC", true);
            }
            set
            {
                Settings.SettingsKeeper.SetEntry("GRAPHIC", value);
            }
        }
        public bool Graphic
        {
            get
            {
                return GRAPHIC;
            }
            set
            {
                GRAPHIC = value;
            }
        }
    }
}
