using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using AbApi.Models;
using MyKeyFinder2.Api;
using MyKeyFinder2.Features;
using MyKeyFinder2.Model;
using Newtonsoft.Json.Linq;
using NorreTo;
using Xunit;

namespace MyKeyFinder2.Tests
{
    public class MyKeyFinder2Tests : IDisposable
    {
        private static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "MyKeyFinder2Tests-" + Guid.NewGuid());

        public MyKeyFinder2Tests()
        {
            // The settings file lives in the local application data folder, which Mono takes from XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(DataFolder))
            {
                Directory.Delete(DataFolder, true);
            }
        }

        [Fact]
        public void LiteLimits_AnUnsetOrDisabledChoiceStoresBothScansOffAndAnExistingChoiceStays()
        {
            Assert.StartsWith(DataFolder, Settings.FilePath);
            var handler = new WebsiteHandler();
            foreach (var unset in new[] { (WebsiteFeature)0, WebsiteFeature.Disabled })
            {
                Settings.Instance.SelectedWebsiteFeature = unset;
                handler.GetRandomFeatures();
                Assert.Equal(WebsiteFeature.WlanHddScanOff, Settings.Instance.SelectedWebsiteFeature);
                Assert.Contains("\"SelectedWebsiteFeature\": 3", File.ReadAllText(Settings.FilePath));
            }

            Settings.Instance.SelectedWebsiteFeature = WebsiteFeature.HddScanOff;
            handler.GetRandomFeatures();
            Assert.Equal(WebsiteFeature.HddScanOff, Settings.Instance.SelectedWebsiteFeature);
        }

        [Fact]
        public void UpdateCheck_AsksWithoutARegisteredUserAndTakesOnlyWebAddressesForTheManualDownload()
        {
            NameValueCollection parameters = new MyKeyFinder2RequestSettings(new NameValueCollection { { "appname", "MyKeyFinder" } }, null).GetRequestParameters();
            Assert.Equal("MyKeyFinder", parameters["appname"]);
            Assert.Equal("1", parameters["test"]);
            Assert.Null(parameters["userid"]);

            var handler = new CustomDownloadUpdateManuallyHandler();
            handler.Execute(new AbApiEventData("MyKeyFinder", JObject.Parse("{url: 'file:///setup.exe', version: '3.0'}")));
            Assert.False(handler.Validate());
        }

        [Fact]
        public void FoundKey_ListsTheSetFieldsOneALine()
        {
            var key = new SerialObject("ABC-123", "Office", @"SOFTWARE\Office", new Dictionary<string, string> { { "Edition", "Pro" } })
            {
                CompleteRegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Office"
            };
            string nl = Environment.NewLine;

            Assert.Equal("Serial: ABC-123" + nl + "SerialName: Office" + nl + @"registryDrive: HKEY_LOCAL_MACHINE\SOFTWARE\Office" + nl + "Edition : Pro" + nl, key.ToString());
            Assert.Equal("", new SerialObject().ToString());
        }
    }
}
