using System;
using System.Collections.Generic;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using PowerNow.Model;
using Xunit;

namespace PowerNow.Tests
{
    public class PowerNowTests : IDisposable
    {
        private readonly AppInformation appInfo = new AppInformation { CompanyName = "PowerNowTest", AppName = Guid.NewGuid().ToString("N") };

        public void Dispose()
        {
            Directory.Delete(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), true);
        }

        [Fact]
        public void WatchedApplicationListIsSavedAndABrokenFileStartsEmpty()
        {
            var manager = new AutoListManager(appInfo, Log.Instance);
            Assert.Empty(manager.getCurrentApplicationEntries());

            manager.UpdateAppList(new List<ApplicationEntry> { new ApplicationEntry { ApplicationName = "game.exe", ApplicationPath = @"C:\Games\game.exe" } });
            Assert.Equal("game.exe", new AutoListManager(appInfo, Log.Instance).getCurrentApplicationEntries()[0].ApplicationName);

            File.WriteAllText(Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), "PowerNow.json"), "{ broken");
            Assert.Empty(manager.getCurrentApplicationEntries());
        }
    }
}
