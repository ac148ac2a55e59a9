/*
 * Holds one directory location made of an optional registry part, whose value supplies a base
 * path, and an optional file-system part appended after it. The string constructor parses
 * hive-prefixed text into a CRegistryPattern. GenerateFilePath later reads that registry value and
 * adds the file-system part, and ToString shows both halves joined by '/'.
 */
using System.Collections.Generic;

namespace ChuckCore.Model.Patterns
{
    public class DirectoryRegex
    {
        /// <summary>
        /// needed for database
        /// </summary>
        public DirectoryRegex()
        {
            
        }

        public DirectoryRegex(CRegistryPattern cRegistryKeyRegex)
        {
            RegistryKeyRegex = cRegistryKeyRegex;
        }

        /// <summary>
        /// With no separate registry part, a filePathRegex that begins with a hive name is read
        /// whole as registry text: everything after the first backslash is split on '|' into key
        /// path and value name, so 'H\Software\App|Dir' gives key 'Software\App' and value 'Dir'.
        /// That input returns early and leaves the file-system part null. In both branches the text
        /// must contain a '|'.
        /// </summary>
        public DirectoryRegex(string filePathRegex, string registryPartOfPath = null)
        {
            if (string.IsNullOrEmpty(registryPartOfPath))
            {
                foreach (Datatypes.RegistryHiveTypes t in Datatypes.RegistryHives.AllRegistryHiveTypes)
                {
                    if (!filePathRegex.StartsWith(t.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
                        continue;
                    int index = filePathRegex.IndexOf('\\');
                    string[] splittedString = filePathRegex.Remove(0, index + 1).Split('|');
                    CRegistryKeyRegex key = new CRegistryKeyRegex(t, splittedString[0]);
                    CRegistryPattern registryPattern = new CRegistryPattern(filePathRegex, key, splittedString[1]);
                    RegistryKeyRegex = registryPattern;
                    return;
                }
            }
            else
            {
                foreach (Datatypes.RegistryHiveTypes t in Datatypes.RegistryHives.AllRegistryHiveTypes)
                {
                    if (!registryPartOfPath.StartsWith(t.ToString(), System.StringComparison.CurrentCultureIgnoreCase))
                        continue;
                    // Skips the hive name plus one separator character, whatever that character
                    // is.
                    int index = t.ToString().Length;
                    string[] splittedString = registryPartOfPath.Remove(0, index + 1).Split('|');
                    CRegistryKeyRegex key = new CRegistryKeyRegex(t, splittedString[0]);
                    CRegistryPattern registryPattern = new CRegistryPattern(filePathRegex, key, splittedString[1]);
                    RegistryKeyRegex = registryPattern;
                    break;
                }
            }
            // Ansonsten Dateipfad
            DirectoryFilesystemPathRegex = string.IsNullOrEmpty(filePathRegex) ? null : filePathRegex.Replace("/", "\\");

            // Forward slashes have been turned into backslashes, and a leading backslash is
            // ensured, so 'Program Files/App' becomes '\Program Files\App', ready to follow a
            // registry base path.
            if (DirectoryFilesystemPathRegex != null && !DirectoryFilesystemPathRegex.StartsWith("\\"))
                DirectoryFilesystemPathRegex = "\\" + DirectoryFilesystemPathRegex;
        }

        public string DirectoryFilesystemPathRegex { get; set; }
        public bool IsFileSystemRegex { get { return !string.IsNullOrEmpty(DirectoryFilesystemPathRegex); } }
        public bool IsRegistryRegex { get { return RegistryKeyRegex != null; } }
        public CRegistryPattern RegistryKeyRegex { get; set; }

        public override string ToString()
        {
            if (IsRegistryRegex == false)
            {
                return DirectoryFilesystemPathRegex;
            }
            return RegistryKeyRegex + (IsFileSystemRegex ? "/" + DirectoryFilesystemPathRegex : "");
        }

        /// <summary>
        /// Generate the path to the directory
        /// </summary>
        /// <returns>directory path</returns>
        public string GenerateFilePath()
        {
            // A missing registry value makes GetKeyValue return null, and null concatenated with a
            // string leaves just the file-system part; a registry pattern with no value name makes
            // GetKeyValue throw. Example: value 'C:\App' plus '\bin' gives 'C:\App\bin'.
            string result = "";
            // Zuerst der Registry Path

            if (IsRegistryRegex)
            {
                result = RegistryKeyRegex.GetKeyValue();
            }

            if (IsFileSystemRegex)
            {
                result += DirectoryFilesystemPathRegex;
            }

            return result;
        }
    }
}
