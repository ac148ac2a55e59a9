using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenriTia.Interfaces;
using FenriTia.Scanner;
using Microsoft.Win32;
using Xunit;

namespace FenriTia.Tests
{
    /// <summary>
    /// The scanners that run on Mono's registry, each on keys this test plants (and removes after).
    /// HistoryStartScanner looks for a subkey named "Count" exactly, and Mono's registry keeps key
    /// names in lower case, so it finds nothing here.
    /// </summary>
    public class ScannerTests : IDisposable
    {
        private readonly string _id = "fenritiatests" + Guid.NewGuid().ToString("N");
        private readonly List<Action> _cleanup = new List<Action>();
        private const string Missing = "/nonexistent/fenritia/app.exe";

        public void Dispose()
        {
            _cleanup.ForEach(a => a());
        }

        /// <summary>Creates the key and removes, afterwards, the first part of its path that did not exist before.</summary>
        private RegistryKey Plant(RegistryKey root, string path)
        {
            var parts = path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var part = string.Join("\\", parts.Take(i));
                using (var existing = root.OpenSubKey(part))
                {
                    if (existing == null)
                    {
                        _cleanup.Add(() => root.DeleteSubKeyTree(part, false));
                        break;
                    }
                }
            }
            return root.CreateSubKey(path);
        }

        // Mono's registry keeps key names in lower case.
        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static List<RenvaToResultItem> Run(IScanner scanner)
        {
            var found = new List<RenvaToResultItem>();
            scanner.OnEntryFound += found.Add;
            scanner.Execute();
            return found;
        }

        [Fact]
        public void ScannersReportOrphanedEntriesAndKeepValidOnes()
        {
            Environment.SetEnvironmentVariable("PATHEXT", ".EXE"); // set on every Windows machine
            var existing = typeof(ScannerTests).Assembly.Location;

            var mruKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs\" + _id;
            using (var key = Plant(Registry.CurrentUser, mruKey))
            {
                key.SetValue("MRUListEx", Encoding.Unicode.GetBytes("a"));
                key.SetValue("0", Encoding.Unicode.GetBytes("report.doc"));
            }
            // A typed address is a value directly under the listed path.
            var typedKey = @"Software\Microsoft\Internet Explorer\TypedURLs";
            using (var key = Plant(Registry.CurrentUser, typedKey))
            {
                key.SetValue("url1" + _id, "http://example.test/");
            }
            _cleanup.Add(() => Registry.CurrentUser.OpenSubKey(typedKey, true)?.DeleteValue("url1" + _id, false));
            // Favorites is listed itself and is also a subkey of the listed Regedit path.
            var favoritesKey = @"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit\Favorites";
            using (var key = Plant(Registry.CurrentUser, favoritesKey))
            {
                key.SetValue("recent" + _id, "HKEY_CURRENT_USER");
            }
            _cleanup.Add(() => Registry.CurrentUser.OpenSubKey(favoritesKey, true)?.DeleteValue("recent" + _id, false));
            Plant(Registry.ClassesRoot, "." + _id).Close();
            using (var key = Plant(Registry.ClassesRoot, "." + _id + "x\\shell\\open\\command"))
            {
                key.SetValue("", Missing);
            }
            var uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            using (var key = Plant(Registry.LocalMachine, uninstallKey + _id))
            {
                key.SetValue("UninstallString", Missing + " /remove");
            }
            using (var key = Plant(Registry.LocalMachine, uninstallKey + _id + "ok"))
            {
                key.SetValue("UninstallString", existing + " /remove");
            }

            var mruAll = Run(new MruScanner());
            var mru = mruAll.Where(r => Same(r.Key, mruKey)).ToList();
            Assert.Equal(new[] { "0", "MRUListEx" }, mru.Select(r => r.ValueName).OrderBy(n => n));
            Assert.Contains(mru, r => r.Value == "report.doc" && r.RegistryHive == RegistryHive.CurrentUser);
            Assert.Contains(mruAll, r => Same(r.Key, typedKey) && r.ValueName == "url1" + _id && r.Value == "http://example.test/");
            Assert.Single(mruAll, r => r.ValueName == "recent" + _id);

            var extensions = Run(new FileExtensionsScanner()).Where(r => r.Key.Contains(_id)).ToList();
            Assert.Contains(extensions, r => Same(r.Key, "." + _id) && r.CleanAction == MelvaTroActionEnum.CleanKey);
            Assert.Contains(extensions, r => Same(r.Key, "." + _id + @"x\shell\open\command") && r.ValueName == "Default" && r.Value == Missing);

            var software = Run(new SoftwarePathScanner()).Where(r => r.Key.Contains(_id)).Select(r => r.Key.ToLowerInvariant()).Distinct();
            Assert.Equal(new[] { (uninstallKey + _id).ToLowerInvariant() }, software);
        }

        [Fact]
        public void CheckPathSplitsAProgramWhosePathHasTwoSpacesFromItsArgument()
        {
            Environment.SetEnvironmentVariable("PATHEXT", ".EXE");
            var dir = Path.Combine(Path.GetTempPath(), _id + "  x");
            Directory.CreateDirectory(dir);
            _cleanup.Add(() => Directory.Delete(dir, true));
            var program = Path.Combine(dir, "app.exe");
            File.WriteAllText(program, "");

            Assert.Equal(new[] { program, "/x" }, AbScannerUtils.CheckPath(program + " /x"));
        }
    }
}
