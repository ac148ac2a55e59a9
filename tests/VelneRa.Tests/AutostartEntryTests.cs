using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using VelneRa;
using VelneRa.Enums;
using VelneRa.Interfaces;
using VelneRa.Models;
using VelneRa.Rating;
using Xunit;

namespace VelneRa.Tests
{
    public class AutostartEntryTests
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        private static IAutostartEntry Find(IStartupController controller, string name, bool includeDeactivated = false)
        {
            return controller.GetAutostartEntries(includeDeactivated).Items.SingleOrDefault(e => e.Name == name);
        }

        [Fact]
        public void RegistryEntryIsCreatedListedDisabledMovedToAllUsersAndDeleted()
        {
            string name = "VelneRaTest" + Guid.NewGuid().ToString("N");
            var controller = new RegistryStartupController();
            try
            {
                RegistryEntry.CreateEntry(StartUser.ActualUser, @"C:\Tools\tool.exe", "-min", name);
                IAutostartEntry entry = Find(controller, name);
                Assert.Equal(@"C:\Tools\tool.exe", entry.Path);
                Assert.Equal("-min", entry.Arguments);
                Assert.Equal(StartUser.ActualUser, entry.StartUser);
                Assert.True(entry.Exists);

                entry.ChangeStatus(Status.Deactivated);
                Assert.Null(Registry.CurrentUser.OpenSubKey(RunKey).GetValue(name));
                Assert.Equal(Status.Deactivated, Find(controller, name).Status);

                entry.ChangeStatus(Status.Activated);
                entry.ChangeStartUser(StartUser.AllUsers);
                Assert.Null(Registry.CurrentUser.OpenSubKey(RunKey).GetValue(name));
                IAutostartEntry moved = Find(controller, name);
                Assert.Equal(AutorunType.LocalRun, moved.AutorunType);
                Assert.Equal(Status.Activated, moved.Status);
                Assert.Equal("\"C:\\Tools\\tool.exe\" -min", Registry.LocalMachine.OpenSubKey(RunKey).GetValue(name));

                moved.Delete();
                Assert.Null(Find(controller, name, true));
            }
            finally
            {
                foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
                {
                    root.OpenSubKey(RunKey, true)?.DeleteValue(name, false);
                    root.OpenSubKey(RunKey + @"\AutorunsDisabled", true)?.DeleteValue(name, false);
                }
            }
        }

        [Fact]
        public void SpecialRegistryEntryIsCreatedInTheLoadList()
        {
            const string WindowsKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows";
            string path = @"C:\Tools\velnera" + Guid.NewGuid().ToString("N") + ".exe";
            RegistryKey key = Registry.CurrentUser.CreateSubKey(WindowsKey);
            object oldLoad = key.GetValue("Load");
            try
            {
                key.SetValue("Load", "");
                var entry = new RegistryEntry(AutorunType.UserSpecialLoad, true, path, path);
                entry.Create();
                Assert.Null(key.GetValue(path));
                Assert.Equal(path, key.GetValue("Load"));
                Assert.True(entry.Exists);

                entry.Delete();
                Assert.False(entry.Exists);
            }
            finally
            {
                key.DeleteValue(path, false);
                if (oldLoad == null) key.DeleteValue("Load", false); else key.SetValue("Load", oldLoad);
            }
        }

        [Fact]
        public void StartupFolderShortcutIsCreatedReadDisabledAndDeleted()
        {
            string home = Path.Combine(Path.GetTempPath(), "velnera-" + Guid.NewGuid().ToString("N"));
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Mono names no startup folder: it is the one below the application data folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                var controller = new AutostartFolderStartupController();
                AutostartFolderEntry created = AutostartFolderEntry.CreateEntry(StartUser.ActualUser, @"C:\Programme\Tool\tool.exe", "/silent", "Tool");
                Assert.True(File.Exists(created.PathToShortcut));

                var listed = (AutostartFolderEntry)Find(controller, "Tool");
                Assert.Equal(@"C:\Programme\Tool\tool.exe", listed.Path);
                Assert.Equal("/silent", listed.Arguments);

                listed.ChangeStatus(Status.Deactivated);
                Assert.Null(Find(controller, "Tool"));
                Assert.Equal(Status.Deactivated, Find(controller, "Tool", true).Status);

                listed.ChangeStatus(Status.Activated);
                Assert.True(Find(controller, "Tool").Exists);
                listed.Delete();
                Assert.Null(Find(controller, "Tool", true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                if (Directory.Exists(home)) Directory.Delete(home, true);
            }
        }

        [Fact]
        public void ARatingLinkKeepsTheWholeEntryName()
        {
            Assert.Equal(RatingHelper.UrlForAutostartRate + "Tom%20%26%20Jerry?lang=en", RatingHelper.GetUrlForAutostartRate("en", "Tom & Jerry"));
        }
    }
}
