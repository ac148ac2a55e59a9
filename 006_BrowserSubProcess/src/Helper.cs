/*
 * Provides static helpers for domain whitelist checks, randomized user-agent strings, SHA-512
 * hashing and Base64 conversion. The one-argument isWhitelisted checks against
 * WhitelistGlobal.currentWhiteList. The user-agent builder draws all its choices from one shared
 * Random instance.
 */
using System;
using LanleTor;

namespace BrowserSubProcess {
    class Helper {
        private static string[] useragents = {
            "Mozilla/5.0 (#1 #2) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/55.0.2883.87 Safari/537.36 Chrome Generic Time:"
        };

        private static string[] systems = { "Windows NT 7", "Windows NT 8", "Windows NT 10" };
        private static string[] architecture = { "Win64;x64", "Win86;x86" };
        private static Random rnd = new Random();

        public static bool isWhitelisted(string url) {
            return isWhitelisted(url, WhitelistGlobal.currentWhiteList);
        }

        /// <summary>
        /// Lowercases the URL, reduces it to a domain with GetDomain, and scans every entry for an
        /// exact, case-sensitive match. Entries must therefore be stored in lowercase domain form.
        /// A null result from GetDomain returns false. A null url throws, because ToLower is called
        /// on it first.
        /// </summary>
        public static bool isWhitelisted(string url, System.Collections.Generic.HashSet<WhiteListEntry> whitelist) {
            url = GeneralHelper.GetDomain(url.ToLower());
            if (url != null) {
                foreach (var entry in whitelist) {
                    if (entry.domain.Equals(url)) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// With only one template, c is always 0. The tick count is appended before the
        /// placeholders are filled, so one possible result is the template with "Windows NT 10
        /// Win64;x64" in the brackets, ending in "Time:." followed by the ticks.
        /// </summary>
        public static string getRandomUserAgent() {
            int c = rnd.Next(0, useragents.Length);
            return (useragents[c] + "." + DateTime.Now.Ticks)
                .Replace("#1", systems[rnd.Next(0, systems.Length)])
                .Replace("#2", architecture[rnd.Next(0, architecture.Length)]);
        }

        /// <summary>
        /// Returns the 64 hash bytes decoded as text in the system's default code page, not as hex
        /// or Base64.
        /// </summary>
        public static string Sha512(string text) {
            var da = System.Security.Cryptography.SHA512.Create();
            var databyte = da.ComputeHash(System.Text.Encoding.Default.GetBytes(text));
            var data = System.Text.Encoding.Default.GetString(databyte);
            return data;
        }

        /// <summary>
        /// Encodes using the default code page, while GetStringFromBase64 decodes as UTF-8.
        /// </summary>
        public static string GetBase64(string value) {
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(value));
        }

        public static string GetBase64(byte[] bytes) {
            return Convert.ToBase64String(bytes);
        }

        public static string GetStringFromBase64(string value) {
            byte[] tmpbyte = Convert.FromBase64String(value);

            return System.Text.Encoding.UTF8.GetString(tmpbyte);
        }
    }
}
