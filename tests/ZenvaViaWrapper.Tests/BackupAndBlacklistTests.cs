using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZenvaViaWrapper.Backup;
using ZenvaViaWrapper.Backup.Model;

namespace ZenvaViaWrapper.Tests
{
    public class BackupAndBlacklistTests : IDisposable
    {
        private readonly string _key = @"Software\ZenvaViaWrapperTests_" + Guid.NewGuid().ToString("N");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ZenvaViaWrapperTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_key, false);
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void BackupWritesTheValuesBackAfterTheyWereDeleted()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_key))
            {
                key.SetValue("", "%SystemRoot%\\gone.dll", RegistryValueKind.ExpandString);
                key.SetValue("MRUList", new byte[] { 1, 2, 3 });
            }
            var backup = new ZenvaViaBackup();
            var items = new List<ZenvaViaBackupItem>
            {
                new ZenvaViaBackupItem(RegistryView.Default, RegistryHive.CurrentUser, _key, "Default", "gone.dll"),
                new ZenvaViaBackupItem(RegistryView.Default, RegistryHive.CurrentUser, _key, "MRUList", ""),
                new ZenvaViaBackupItem(RegistryView.Default, RegistryHive.CurrentUser, _key + @"\.empty", "", "")
            };

            backup.StartBackup(_folder, items, out long first);
            backup.StartBackup(_folder, items.Take(1).ToList(), out long second);
            Registry.CurrentUser.DeleteSubKeyTree(_key);
            backup.Restore(_folder, first);

            Assert.NotEqual(first, second);
            Assert.Equal(new[] { first, second }, backup.GetAllAvailableSets(_folder).Select(s => (long)s.Id));
            using (var key = Registry.CurrentUser.OpenSubKey(_key))
            {
                Assert.Equal(RegistryValueKind.ExpandString, key.GetValueKind(""));
                Assert.Equal("%SystemRoot%\\gone.dll", key.GetValue("", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                Assert.Equal(new byte[] { 1, 2, 3 }, key.GetValue("MRUList"));
                Assert.Equal(new[] { ".empty" }, key.GetSubKeyNames());
            }
            backup.Remove(_folder, second);
            Assert.Single(backup.GetAllAvailableSets(_folder));
        }

        [Fact]
        public void BlacklistKeepsEntriesPerViewAcrossSaves()
        {
            Directory.CreateDirectory(_folder);
            var file = Path.Combine(_folder, "blacklist.txt");
            var list = new ZenvaViaBlacklist(file);
            list.Add(@"HKEY_CURRENT_USER\Software\App\Path", RegistryView.Registry64);
            list.Save();

            var reloaded = new ZenvaViaBlacklist(file);
            Assert.True(reloaded.IsListed(@"hkey_current_user\software\app\path", RegistryView.Registry64));
            Assert.False(reloaded.IsListed(@"HKEY_CURRENT_USER\Software\App\Path", RegistryView.Registry32));
            Assert.False(reloaded.IsListed(@"HKEY_CURRENT_USER\Software\App\Other", RegistryView.Registry64));
        }
    }
}
