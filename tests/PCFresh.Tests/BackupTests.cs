using System;
using System.Collections.Generic;
using System.IO;
using AbBackupManager;
using AbBackupManager.Model;
using AbCommons.Helper;
using AbCommons.Models;
using Xunit;

namespace PCFresh.Tests
{
    // Under Mono only the classes without WPF members load: every PCFresh view model reads AbstractApplication
    // (an Application) in its constructor, and the converters are WPF value converters, so the screens' jobs are
    // compiled and joined, not run here. The backups the services and performance screens hand to the
    // BackupController run for real.
    public class BackupTests : IDisposable
    {
        private readonly AppInformation appInformation = new AppInformation { CompanyName = "PCFresh.Tests." + Guid.NewGuid().ToString("N"), AppName = "PCFresh" };

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation)), true);
        }

        [Fact]
        public void ChangesOfOneActionAreKeptTogetherAndReadBack()
        {
            var controller = new BackupController(appInformation, AbLog.Log.Instance);
            controller.Backup(new List<BackupEntry>());
            Assert.Empty(controller.getBackups());

            controller.Backup(new List<BackupEntry>
            {
                new BackupEntry { Name = "wuauserv", Type = BackupTargetType.Service, OldValue = new object[] { "Manual" }, NewValue = new object[] { "Disabled" } },
                new BackupEntry { Name = "Menu delay", Type = BackupTargetType.REGISTRY, OldValue = new object[] { 400, "1" }, NewValue = new object[] { 0 } }
            });

            BackupContainer backup = Assert.Single(controller.getBackups());
            Assert.Equal(new[] { "wuauserv", "Menu delay" }, new[] { backup.Entries[0].Name, backup.Entries[1].Name });
            Assert.Equal(BackupTargetType.Services, backup.Entries[0].Type);
            Assert.Equal(BackupTargetType.Registry, backup.Entries[1].Type);
            Assert.Equal(new object[] { 400L, "1" }, backup.Entries[1].OldValue);
        }
    }
}
