using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AntiBrowserSpyLibrary.Browser
{
    /// <summary>
    /// Reads and writes one preference in a Firefox preferences file (prefs.js, user.js):
    /// lines of the form user_pref("name", value);
    /// </summary>
    internal static class FirefoxPrefs
    {
        /// <summary>
        /// The preference's string value; null when the file or the preference is missing.
        /// </summary>
        public static string Get(string file, string name)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            Regex line = LineOf(name);
            Match match = File.ReadLines(file).Select(l => line.Match(l)).FirstOrDefault(m => m.Success);
            if (match == null)
            {
                return null;
            }
            string value = match.Groups[1].Value;
            return value.StartsWith("\"") ? Regex.Unescape(value.Substring(1, value.Length - 2)) : value;
        }

        /// <summary>
        /// Sets the preference to the string value, or removes it when the value is null.
        /// </summary>
        public static void Set(string file, string name, string value)
        {
            if (value == null && !File.Exists(file))
            {
                return;
            }
            Regex line = LineOf(name);
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => !line.IsMatch(l)).ToList() : new List<string>();
            if (value != null)
            {
                lines.Add("user_pref(\"" + name + "\", \"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\");");
            }
            File.WriteAllLines(file, lines);
        }

        private static Regex LineOf(string name)
        {
            return new Regex(@"^\s*user_pref\(\s*""" + Regex.Escape(name) + @"""\s*,\s*(.*?)\s*\)\s*;\s*$");
        }
    }
}
