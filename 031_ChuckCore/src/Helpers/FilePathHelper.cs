using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ChuckCore.Helpers
{
    /// <summary>
    /// Expands the folder placeholders of rule paths, such as "%appdata%\Foo", into this machine's
    /// folders. A '%' that starts no known placeholder stays, since rules also use it as a wildcard.
    /// </summary>
    public static class FilePathHelper
    {
        private static readonly Dictionary<string, Func<IEnumerable<string>>> Placeholders =
            new Dictionary<string, Func<IEnumerable<string>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "%appdata%", () => Folders(Environment.SpecialFolder.ApplicationData) },
                { "%localappdata%", () => Folders(Environment.SpecialFolder.LocalApplicationData) },
                { "%locallowappdata%", LocalLowAppData },
                { "%temp%", () => new[] { Path.GetTempPath().TrimEnd('\\', '/') } },
                { "%userprofile%", () => Folders(Environment.SpecialFolder.UserProfile) },
            };

        /// <summary>
        /// Every path the placeholders from searchFrom on expand to; none when one of them names no
        /// folder on this machine. Separators before a placeholder that expands to a rooted folder are
        /// dropped, so "\%appdata%\Foo" gives "C:\Users\Me\AppData\Roaming\Foo".
        /// </summary>
        public static List<string> ReplacePathPlaceholders(string path, int searchFrom = 0)
        {
            int start = path.IndexOf('%', searchFrom);
            int end = start < 0 ? -1 : path.IndexOf('%', start + 1);
            if (end < 0)
                return new List<string> { path };

            Func<IEnumerable<string>> folders;
            if (!Placeholders.TryGetValue(path.Substring(start, end - start + 1), out folders))
                return ReplacePathPlaceholders(path, end);

            string before = path.Substring(0, start);
            var result = new List<string>();
            foreach (string folder in folders())
            {
                string prefix = before.Trim('\\', '/').Length == 0 && Path.IsPathRooted(folder) ? "" : before;
                string replaced = prefix + folder;
                result.AddRange(ReplacePathPlaceholders(replaced + path.Substring(end + 1), replaced.Length));
            }
            return result;
        }

        private static IEnumerable<string> Folders(Environment.SpecialFolder folder)
        {
            string path = Environment.GetFolderPath(folder);
            return path.Length > 0 ? new[] { path } : new string[0];
        }

        private static IEnumerable<string> LocalLowAppData()
        {
            return Folders(Environment.SpecialFolder.LocalApplicationData)
                .Select(local => Path.Combine(Path.GetDirectoryName(local), "LocalLow"));
        }
    }
}
