using AbLog;
using Microsoft.Win32;
using Xunit;

namespace SystemCrawler.Tests
{
    public class CrawlerServiceTests
    {
        [Fact]
        public void TimeSyncWithoutATypeStaysUnknown()
        {
            // The time service's parameters are there, but no sync type is set.
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\W32Time\Parameters").Dispose();
            try
            {
                Assert.Null(new CrawlerService(Log.Instance).syncSystemTimeViaInternet().value);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\W32Time", false);
            }
        }
    }
}
