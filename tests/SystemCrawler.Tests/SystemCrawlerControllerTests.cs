using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using SystemCrawler.model;
using Xunit;

namespace SystemCrawler.Tests
{
    public class SystemCrawlerControllerTests
    {
        [Fact]
        public void UserAnswersOverrideAndExtendTheSavedCrawl()
        {
            var appInfo = new AppInformation { CompanyName = "SystemCrawlerTest", AppName = Guid.NewGuid().ToString("N") };
            string folder = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            try
            {
                // What a crawl saved: no printer found, the SSD check undecided.
                SerializationHelper.JsonSerializeToFile(new List<DiscoveryEntry>
                {
                    new DiscoveryEntry { Name = CrawlerCheckStrings.HAS_PRINTERS, value = false, Indication = new[] { IndicationEnum.WMI } },
                    new DiscoveryEntry { Name = CrawlerCheckStrings.IS_SSD, value = null, Indication = new[] { IndicationEnum.Other } }
                }, Path.Combine(folder, "customer_settings.json"));

                var controller = new SystemCrawlerController(appInfo, Log.Instance);
                controller.WriteUserDefinedAndSaveToJson(new List<DiscoveryEntry>
                {
                    new DiscoveryEntry { Name = CrawlerCheckStrings.HAS_PRINTERS, value = true, Indication = new[] { IndicationEnum.BOOL_VALUE } },
                    new DiscoveryEntry { Name = CrawlerCheckStrings.USE_MOZILLA, value = false }
                });
                controller.WriteUserDefinedAndSaveToJson(new DiscoveryEntry { Name = CrawlerCheckStrings.USE_MOZILLA, value = true });

                List<DiscoveryEntry> loaded = new SystemCrawlerController(appInfo, Log.Instance).loadConfiguration();
                Assert.Equal(new[] { CrawlerCheckStrings.HAS_PRINTERS, CrawlerCheckStrings.IS_SSD, CrawlerCheckStrings.USE_MOZILLA }, loaded.Select(e => e.Name));
                Assert.True(loaded[0].value);
                Assert.Null(loaded[1].value);
                Assert.True(loaded[2].value);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
