using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using AbServiceManager.Model;
using AbServiceManager.Model.Enums;
using RecommendationProvider.Model;
using SystemCrawler.model;
using VelneRa.Enums;
using VelneRa.Interfaces;
using VelneRa.Models;
using Xunit;

namespace RecommendationProvider.Tests
{
    public class RecommendationControllerTests : IDisposable
    {
        private readonly AppInformation appInfo = new AppInformation { CompanyName = "RecommendationTest", AppName = Guid.NewGuid().ToString("N") };

        public void Dispose()
        {
            Directory.Delete(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), true);
        }

        private static WindowsService Service(string name, ServiceStartType startMode)
        {
            return new WindowsService { Name = name, Caption = name, StartMode = startMode };
        }

        [Fact]
        public void ServicesGetTheCrawlsAndTheGeneralSuggestionsTheyDontFollowAndIgnoredOnesAreFlagged()
        {
            SerializationHelper.JsonSerializeToFile(new List<DiscoveryEntry> { new DiscoveryEntry { Name = CrawlerCheckStrings.IS_SSD, value = false } },
                Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo), "customer_settings.json"));
            var services = new List<WindowsService>
            {
                Service("SysMain", ServiceStartType.Manual),
                Service("WSearch", ServiceStartType.Auto),
                Service("Fax", ServiceStartType.Manual),
                Service("PcaSvc", ServiceStartType.Manual)
            };
            var controller = new RecommendationController(appInfo, Log.Instance);

            List<Recommendation> recommendations = controller.getRecommendations(services);
            Assert.Equal(new[] { "SysMain", "Fax" }, recommendations.Select(r => r.Name));
            Assert.Equal(ServiceStartType.Automatic, ((ServiceRecommendation)recommendations[0]).StartTypeSuggestion);
            Assert.Equal(ServiceStartType.Disabled, ((ServiceRecommendation)recommendations[1]).StartTypeSuggestion);

            ((ServiceRecommendation)recommendations[1]).IgnoreItem();
            Assert.True(controller.getRecommendation(services[2]).Ignore);
            Assert.False(controller.getRecommendation(services[0]).Ignore);
        }

        [Fact]
        public void AutostartsWithADeadTargetOrTwiceTheSameCommandAreSuggestedForDeletion()
        {
            string program = typeof(RecommendationControllerTests).Assembly.Location;
            var autostarts = new List<IAutostartEntry>
            {
                new RegistryEntry(AutorunType.UserRun, true, "Tool", program),
                new RegistryEntry(AutorunType.LocalRun, true, "Tool copy", program),
                new RegistryEntry(AutorunType.UserRun, true, "Gone", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "gone.exe"))
            };

            List<Recommendation> recommendations = new RecommendationController(appInfo, Log.Instance).getAutostartRecommendations(autostarts);
            Assert.Equal(new[] { "Tool copy", "Gone" }, recommendations.Select(r => r.Name));
            Assert.Equal(new[] { AutostartReasons.AUTOSTART_DUPLICATE, AutostartReasons.AUTOSTART_DEADREFERENCE }, recommendations.Select(r => r.ActionScope.Reason));
        }
    }
}
