using Microsoft.Win32;

namespace ChuckCore.Model.Patterns
{
    public class CRegistryKeyRegex
    {
        public ChuckCore.Model.Datatypes.RegistryHiveTypes Hive { get; set; }
        public string KeyRegex { get; set; }

        public CRegistryKeyRegex(Datatypes.RegistryHiveTypes hive, string regex)
        {
            Hive = hive;
            KeyRegex = regex;
        }
        public CRegistryKeyRegex()
        {
        }

        /// <summary>
        /// Opens read-only without creating; returns null when the key is absent.
        /// </summary>
        public string GetKeyValue()
        {
            RegistryKey key = GetKey(false, false);
            return key == null ? null : key.ToString();
        }

        /// <summary>
        /// Gibt den RegistryKey Obj des CRegistryKeyRegex Object zurück
        /// </summary>
        /// <param name="writable">Ob der Registry Key für das schreiben verändert werden sollte. Notwendig für Patternausführung</param>
        /// <param name="createIfNotExisting">Der aufzurufende Registry Key soll erstellt werden wenn nicht vorhanden</param>
        /// <returns>Den geforderten Registry Key</returns>
        public RegistryKey GetKey(bool writable = false, bool createIfNotExisting = false)
        {
            RegistryKey hive = ChuckCore.Model.Datatypes.RegistryHives.GetBaseKey(Hive);
            RegistryKey keyToBeOpened = hive.OpenSubKey(KeyRegex, writable);
            if (keyToBeOpened == null && createIfNotExisting) //Nicht vorhanden? Create it!
            {
                return hive.CreateSubKey(KeyRegex);
            }
            return keyToBeOpened;
        }
    }
}
