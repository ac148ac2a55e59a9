/*
 * Scans registry uninstall entries and turns each qualifying subkey into a Program.
 * FindSoftwareFromUninstallEntries walks the subkeys of every given base key and hands each one to
 * ExtractSoftwareKeyInformation. That method reads values through the GetValue overloads and
 * rejects the entry at the first failed check: name, publisher, icon file, install folder, install
 * date, executable, data folder, config file, app id and the data hub's product list. The core
 * kind chosen by GetAbCoreType decides which executable, data folder and config reader are used.
 * RefreshSoftwareKey reopens a key by its full name and runs the same extraction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using VelroRix.Model;
using VelroRix.Model.Items;
using VelroRix.Properties;
using Microsoft.Win32;

namespace VelroRix.Helper
{
    public static class RegistrySearcher
    {
        /// <summary>
        /// Compared with Equals, so the match is exact and case-sensitive, and any other publisher
        /// value rejects the entry.
        /// </summary>
        private const String PublisherName = "Obrotia";

        /// <summary>
        /// Null base keys are skipped. Any exception while opening or extracting one subkey is
        /// logged at info level and that subkey is skipped, so one bad entry never ends the scan.
        /// </summary>
        public static List<Program> FindSoftwareFromUninstallEntries(List<RegistryKey> baseSearchKeys, DataHubManager dataHubManager)
        {
            List<Program> newPrograms = new List<Program>();
            foreach (RegistryKey registryKey in baseSearchKeys)
            {
                if (registryKey == null)
                    continue;

                foreach (String keyName in registryKey.GetSubKeyNames())
                {
                    try
                    {
                        Program p = ExtractSoftwareKeyInformation(registryKey.OpenSubKey(keyName), dataHubManager);
                        if (p != null)
                            newPrograms.Add(p);
                    }
                    catch (Exception exception)
                    {
                        AbstractApplication.Log.Info("Error #1", exception);
                    }
                }
            }

            // Programs come back sorted by AppId in ascending order.
            return newPrograms.OrderBy(x => x.AppId).ToList();
        }

        /// <summary>
        /// Refreshes and extract program from registry key
        /// </summary>
        /// <param name="key">Registry key to refresh</param>
        /// <param name="dataHubManager"></param>
        /// <returns>Refreshed program</returns>
        public static Program RefreshSoftwareKey(RegistryKey key, DataHubManager dataHubManager)
        {
            // key.Name holds the full path including the hive, so the key can be opened again to
            // give a fresh handle with current values.
            RegistryKey refreshedKey = GetRefreshedRegKey(key.Name);
            return refreshedKey == null ? null : ExtractSoftwareKeyInformation(refreshedKey, dataHubManager);
        }

        /// <summary>
        /// Splits the name at its first backslash into hive and relative path, for example
        /// "HKEY_CURRENT_USER\Software\X" into "HKEY_CURRENT_USER" and "Software\X". Only the
        /// local-machine and current-user hives are recognised; any other hive is logged and yields
        /// null.
        /// </summary>
        private static RegistryKey GetRefreshedRegKey(String name)
        {
            if (String.IsNullOrWhiteSpace(name))
                return null;

            int pos = name.IndexOf('\\');
            String rootKeyName = name.Substring(0, pos);
            String childKeyName = name.Substring(pos + 1, name.Length - (pos + 1));

            if (String.IsNullOrWhiteSpace(rootKeyName) || String.IsNullOrWhiteSpace(childKeyName))
            {
                AbstractApplication.Log.Info("#1 (" + name + ")");
                return null;
            }

            // Upper-casing lets a hive name in different letter case still match.
            switch (rootKeyName.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine.OpenSubKey(childKeyName);
                case "HKEY_CURRENT_USER": return Registry.CurrentUser.OpenSubKey(childKeyName);
                default:
                    AbstractApplication.Log.Info("#2 (" + name + ")");
                    return null;
            }
        }

        public static Program ExtractSoftwareKeyInformation(RegistryKey key, DataHubManager dataHubManager)
        {
            // Read display name
            String displayName = GetValue(key, new[] { "DisplayName", "ProductName" });
            // DisplayName is preferred and ProductName is the fallback. Entries whose name begins
            // with this application's own AppName setting are excluded.
            if (String.IsNullOrWhiteSpace(displayName) || displayName.StartsWith(Settings.Default.AppName))
                return null;

            // Check publisher
            String publisher = GetValue(key, "Publisher");
            if (String.IsNullOrWhiteSpace(publisher) || !publisher.Equals(PublisherName))
            {
                return null;
            }

            // Check display icon
            String displayIcon = GetValue(key, new[] { "DisplayIcon", "ProductIcon" });
            // File.Exists is applied to the value exactly as read, so the value must be a bare
            // path to an existing file.
            if (String.IsNullOrWhiteSpace(displayIcon) || !File.Exists(displayIcon))
            {
                return null;
            }

            // Check install location
            String installLocation = GetValue(key, "InstallLocation");
            if (String.IsNullOrWhiteSpace(installLocation) || !Directory.Exists(installLocation))
            {
                return null;
            }

            // Read and format install date
            DateTime? installDate = GetInstallDateAsDateTime(GetValue(key, "InstallDate"));
            if (!installDate.HasValue)
            {
                return null;
            }

            // For AbCore2 the launcher in the install folder serves as the executable; for other
            // kinds the icon file itself does. The variable version holds that path and is passed
            // on to Program.
            AbCore abCoreType = GetAbCoreType(displayIcon, installLocation);
            String version = abCoreType == AbCore.AbCore2
                ? Path.Combine(installLocation, "AbLauncher.exe")
                : displayIcon;

            // Check executable
            if (String.IsNullOrWhiteSpace(version) || !File.Exists(version))
            {
                return null;
            }

            // The data folder exists only for AbCore2 and Electron and is the parent of the icon's
            // directory. For example, C:\A\B\c.ico gives C:\A.
            String programDataFolder = abCoreType == AbCore.AbCore2 || abCoreType == AbCore.AbCoreElectron
                ? GetProgramDataFolder(displayIcon)
                : null;

            // Check config folder #2
            if (abCoreType == AbCore.AbCore2 || abCoreType == AbCore.AbCoreElectron)
                if (programDataFolder == null || !Directory.Exists(programDataFolder))
                {
                    return null;
                }

            // AbCore2 and Electron read <data folder>\Program\config; AbCore1 reads <install
            // location>\config.
            String configFilePath = Path.Combine(abCoreType == AbCore.AbCore2 || abCoreType == AbCore.AbCoreElectron
                ? Path.Combine(programDataFolder, "Program")
                : installLocation, "config");

            // Check config file
            if (!File.Exists(configFilePath))
            {
                AbstractApplication.Log.Info("Missing config file for product '" + displayName + " (" + configFilePath + ")'");
                return null;
            }

            // GetAppId returns -1 on every failure, so any negative id rejects the entry.
            int appId = GetAppId(configFilePath, abCoreType);
            if (appId < 0)
                return null;

            // Programs whose id is missing from the data hub's products are hidden. With an empty
            // product list, All returns true, so every program is hidden.
            if (dataHubManager.Products.All(x => x.ProductId != appId))
            {
                AbstractApplication.Log.Info("Hiding product (#" + appId + ")");
                return null;
            }

            // Only ArgumentException from the constructor is turned into null here; any other
            // exception reaches the caller.
            try
            {
                return new Program(appId, key, displayIcon, installLocation, installDate.Value, abCoreType, version, programDataFolder, configFilePath);
            }
            catch (ArgumentException ex)
            {
                AbstractApplication.Log.Error("Could not init program object (#" + appId + ")", ex);
                return null;
            }
        }

        /// <summary>
        /// The type is AbCore1 when the icon is empty or its path starts with the install location,
        /// compared as case-sensitive text. Otherwise it is AbCore2 if the launcher sits in the
        /// install folder, and Electron if not.
        /// </summary>
        private static AbCore GetAbCoreType(String displayIcon, String installLocation)
        {
            // Ab Core 1
            if (String.IsNullOrWhiteSpace(displayIcon) || displayIcon.StartsWith(installLocation))
                return AbCore.AbCore1;

            if (File.Exists(Path.Combine(installLocation, "AbLauncher.exe")))
                return AbCore.AbCore2;
            return AbCore.AbCoreElectron;
        }

        private static String GetProgramDataFolder(String displayIcon)
        {
            FileInfo fileInfo = new FileInfo(displayIcon);
            String dir = fileInfo.DirectoryName;
            // Cuts the last segment off the icon's directory path.
            return dir?.Substring(0, dir.LastIndexOf('\\'));
        }

        /// <summary>
        /// Digit positions 0-3 give the year, 4-5 the month and 6-7 the day. Non-digits make
        /// int.Parse throw, and an out-of-range month or day makes the DateTime constructor throw;
        /// both exceptions propagate to the caller.
        /// </summary>
        private static DateTime? GetInstallDateAsDateTime(String installDateStr)
        {
            if (String.IsNullOrWhiteSpace(installDateStr) || installDateStr.Length != 8)
                return null;

            String year = installDateStr.Substring(0, 4);
            String month = installDateStr.Substring(4, 2);
            String day = installDateStr.Substring(6, 2);

            return new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
        }


        /// <summary>
        /// AbCore2 and Electron configs are read through AppInformationHelper. AbCore1 configs are
        /// JSON deserialized into AbCore1AppInformation, and the AppId is converted with
        /// Convert.ToInt32. Any exception is logged and gives -1.
        /// </summary>
        private static int GetAppId(String configFilePath, AbCore type)
        {
            try
            {
                if (type == AbCore.AbCore2 || type == AbCore.AbCoreElectron)
                {
                    AppInformation appInformation = AppInformationHelper.GetAppInformationFromFile(configFilePath);
                    return appInformation?.AppId ?? -1;
                }
                else
                {
                    AbCore1AppInformation info = SerializationHelper.JsonDeserializeFromFile<AbCore1AppInformation>(configFilePath);

                    return info == null ? -1 : Convert.ToInt32(info.AppId);
                }
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error("#1 " + exception.Message);
                return -1;
            }
        }

        /// <summary>
        /// Extract year form software name
        /// </summary>
        /// <param name="name">Software name</param>
        /// <param name="appName">Software name maybe without year suffix</param>
        /// <returns>Software year or -1 if it is not defied by name</returns>
        public static short ExtractYearFromAppName(String name, out String appName)
        {
            // Takes the first run of four digits anywhere in the name as the year. For "Tool 2019"
            // the match is "2019", appName becomes the first five characters trimmed, "Tool", and
            // 2019 is returned. Four digits always fit in Int16.
            Regex yearRegex = new Regex(@"\d{4}");
            Match m = yearRegex.Match(name);
            if (m.Success)
            {
                // Drops as many characters from the end of the name as the match is long.
                appName = name.Substring(0, name.Length - m.Value.Length).Trim();
                return Int16.Parse(m.Value);
            }
            appName = name;
            return -1;
        }

        private static String GetValue(RegistryKey key, String valueName)
        {
            String valueStr = ExtractStringValue(key, valueName);
            // Missing or empty values become null; other values are trimmed, so a whitespace-only
            // value becomes an empty string rather than null.
            return String.IsNullOrEmpty(valueStr) ? null : valueStr.Trim();
        }

        /// <summary>
        /// Tries the names in order and returns the first non-empty value, trimmed. A single-name
        /// call uses the overload above instead.
        /// </summary>
        private static String GetValue(RegistryKey key, params String[] valueNames)
        {
            foreach (var valueName in valueNames)
            {
                String valueStr = ExtractStringValue(key, valueName);
                if (!String.IsNullOrEmpty(valueStr))
                    return valueStr.Trim();
            }
            return null;
        }

        /// <summary>
        /// Splits on double quotes and takes the first segment that starts like "X:\". For
        /// "\"C:\A\b.exe\" /x" the segments are "", "C:\A\b.exe" and " /x", and the second is
        /// cleaned and returned. Exceptions are logged and give null.
        /// </summary>
        private static String GetFilePathFromString(String str)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(str))
                    return null;

                foreach (String s in str.Split('"'))
                    if (s.Length >= 3 && s[1] == ':' && s[2] == '\\')
                        return RemoveCallParameters(s);
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error("Error #1", exception);
            }
            return null;
        }

        /// <summary>
        /// Version.TryParse needs at least major and minor parts, so "3.2.1" gives 3 and 2, while
        /// "3" fails, is logged and gives -1 for both.
        /// </summary>
        public static void ExtractVersion(String versionString, out int majorVersion, out int minorVersion)
        {
            Version.TryParse(versionString, out Version version);
            if (version != null)
            {
                majorVersion = version.Major;
                minorVersion = version.Minor;
                return;
            }
            AbstractApplication.Log.Error("#1");

            majorVersion = -1;
            minorVersion = -1;
        }

        /// <summary>
        /// Reduces a path that may carry arguments to an existing file path, or returns an empty
        /// string when none is found or an exception occurs.
        /// </summary>
        private static String RemoveCallParameters(String s)
        {
            try
            {
                while (s.EndsWith("\\"))
                    s = s.Substring(0, s.Length - 1);

                // Removes every colon after index 1 and keeps only the drive colon, so "C:\A\b:c"
                // becomes "C:\A\bc".
                while (s.LastIndexOf(":", StringComparison.Ordinal) > 1)
                    s = s.Remove(s.LastIndexOf(":", StringComparison.Ordinal), 1);


                // Paths ending in .exe, .msi or .com are returned unchanged; the comparison
                // ignores case under the current culture.
                if (s.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
                    return s;

                if (s.EndsWith(".msi", StringComparison.CurrentCultureIgnoreCase))
                    return s;

                if (s.EndsWith(".com", StringComparison.CurrentCultureIgnoreCase))
                    return s;

                int lastBackslash = s.LastIndexOf(@"\", StringComparison.Ordinal);
                // With no backslash after the first character there is no folder to probe against.
                if (lastBackslash <= 0)
                    return "";

                string basePath = s.Substring(0, lastBackslash);
                String parameterSegmentOfPath = s.Substring(lastBackslash + 1);
                // Grows the last segment word by word and returns the first prefix that exists as
                // a file. For "my app.exe -s" it tries "my", then "my app.exe".
                String[] segmentsOfParameter = parameterSegmentOfPath.Split(' ');

                String result = "";
                foreach (String t in segmentsOfParameter)
                {
                    result += t;
                    String path = Path.Combine(basePath, result);
                    if (File.Exists(path))
                        return path;
                    result += " ";
                }

                // Repeats the probe split on commas, so a value such as "file.ico,0" finds
                // "file.ico".
                String[] additionalSegmentsOfParameter = parameterSegmentOfPath.Split(',');
                {
                    String result2 = "";
                    foreach (String t in additionalSegmentsOfParameter)
                    {
                        result2 += t;
                        String path = Path.Combine(basePath, result2);
                        if (File.Exists(path))
                            return path;
                        result2 += ",";
                    }
                }
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error("Error #1", exception);
            }
            return "";
        }

        private static String ExtractStringValue(RegistryKey key, String valueName)
        {
            // A missing value gives null; a value of another type is rendered through ToString,
            // for example a DWORD as its decimal number.
            Object obj = key.GetValue(valueName);
            return obj?.ToString();
        }
    }
}
