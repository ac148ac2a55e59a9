using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrowserSubProcess;
using CefSharp;
using CefSharp.WinForms;
using LanleTor;
using Xunit;

// Each test navigates the selected tab's browser; the stand-in engine's network is Cef.Network, or HTTP while it is unset.
public class BrowserJobsTests : IClassFixture<TabProcess>
{
    private readonly TabProcess _process;

    public BrowserJobsTests(TabProcess process)
    {
        _process = process;
    }

    private static ChromiumWebBrowser Browser => BrowserWrapperHandling.getSelectedBrowser().browser;

    private bool Sent(string type, string value) =>
        _process.Window.Received.Any(m => m.Contains("\"" + type + "\"") && m.Contains(value));

    [Fact]
    public void BankingModeOpensAnUnlistedSiteOnlyAfterTheUserCallsItSafe()
    {
        Global.bankingmode = true;
        Cef.Network = r => new Response { Body = "bank" };
        try
        {
            Browser.Load("http://localhost:1/login");
            Assert.Contains(LanguageHelper.g("banking.siteissafe"), Browser.Html);

            Browser.Load(Regex.Match(Browser.Html, "openhide\\(\"([^\"]+)\"\\)").Groups[1].Value);
            TabProcess.Until(() => Browser.Html == "bank");
            Assert.Contains(WhitelistGlobal.currentWhiteList, e => e.domain == "localhost");
            TabProcess.Until(() => Sent("WHITELISTANDFAVORITE", "http://localhost:1/login"));
        }
        finally
        {
            Global.bankingmode = false;
            WhitelistGlobal.currentWhiteList.Clear();
        }
    }

    [Fact]
    public void FailedLoadsShowAnErrorPageAndAMissingPageFallsBackToTheSearchEngine()
    {
        Global.defaultSearchEngineUrl = "http://search.test/?q=###";
        Cef.Network = r => r.Url.StartsWith("http://search.test/") ? new Response { Body = "results" }
            : new Response { StatusCode = r.Url.EndsWith("broken") ? 500 : 404 };

        Browser.Load("http://site.test/broken");
        Assert.Contains(LanguageHelper.g("500Title"), Browser.Html);

        Browser.Load("http://site.test/missing");
        TabProcess.Until(() => Browser.Html == "results");
        Assert.EndsWith("site.test/missing", Browser.Address);

        Cef.Network = r => null;
        Browser.Load("http://site.test/");
        Assert.Contains(LanguageHelper.g("noconnectionTitle"), Browser.Html);
    }

    [Fact]
    public void WithNoNetworkSetTheTabShowsTheAnswersOfAnHttpServer()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        var server = new HttpListener { Prefixes = { url } };
        server.Start();
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = server.GetContext();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/" ? 200 : 500;
                byte[] page = Encoding.UTF8.GetBytes("local page");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }
        });
        Cef.Network = null;
        try
        {
            Browser.Load(url);
            Assert.Equal("local page", Browser.Html);
            Browser.Load(url + "broken");
            Assert.Contains(LanguageHelper.g("500Title"), Browser.Html);
        }
        finally
        {
            server.Close();
        }
    }

    [Fact]
    public void AnInvalidCertificateIsAcceptedOnlyWhileUnsecureCertificatesAreAllowed()
    {
        Cef.Network = r => new Response { Body = "page", CertificateError = CefErrorCode.CertAuthorityInvalid };
        Browser.Load("https://self-signed.test/");
        Assert.Equal("page", Browser.Html);

        Global.allowUnsecureCertificate = false;
        try
        {
            Browser.Load("https://self-signed.test/");
            Assert.Contains(LanguageHelper.g("CertificateTitle"), Browser.Html);
        }
        finally
        {
            Global.allowUnsecureCertificate = true;
        }
    }

    [Fact]
    public void AProxyThatRefusesTheSignInIsGivenUpAfterTenTries()
    {
        var signIns = new List<string>();
        Global.currentProxy = new Proxy();
        Global.proxyUsername = "user";
        Global.proxyPassword = "secret";
        Cef.Network = r =>
        {
            signIns.Add(r.Headers["Proxy-Authorization"]);
            return new Response { StatusCode = 407 };
        };
        try
        {
            Browser.Load("http://site.test/");
            Assert.Equal(11, signIns.Count);
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:secret")), signIns[10]);
            Assert.Contains(LanguageHelper.g("cantuseproxyTitle"), Browser.Html);
            TabProcess.Until(() => Sent("MESSAGEBOX", "General.cantuseproxy"));
        }
        finally
        {
            Global.currentProxy = null;
        }
    }

    [Fact]
    public void RequestsCarryTheUserLanguageAndThePageHeaderTogglesTheTopBar()
    {
        string language = null;
        Cef.Network = r =>
        {
            language = r.Headers["Accept-Language"];
            return new Response { ResponseHeaders = { { "priweb-options", "200" } } };
        };
        Browser.Load("http://site.test/options");
        Assert.Equal(CultureInfo.InstalledUICulture.TwoLetterISOLanguageName, language);
        TabProcess.Until(() => Sent("TOGGLETOPBAR", "[]"));
    }

    [Fact]
    public void AnAttachmentIsSavedInTheDownloadFolderAndListed()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Global.alwaysAskForDownloadLocation = false;
        Global.defaultDownloadLocation = folder;
        Cef.Network = r => new Response { Body = "report", ResponseHeaders = { { "Content-Disposition", "attachment; filename=\"report.txt\"" } } };
        try
        {
            Browser.Load("http://site.test/report");
            Assert.Equal("report", File.ReadAllText(Path.Combine(folder, "report.txt")));
            Assert.True(Global.secureDownloads.GetDownloads().Values.Single(d => d.url == "http://site.test/report").isComplete);
        }
        finally
        {
            Global.defaultDownloadLocation = null;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TheContextMenuOfALinkOpensItInANewTab()
    {
        var link = new ContextMenuParams { LinkUrl = "http://site.test/linked" };
        ChromiumWebBrowser page = Browser;
        IMenuModel menu = page.ShowContextMenu(link);
        Assert.Equal(new[] { "Open link in new tab", "Copy link address", "", "Copy", "Paste" },
            Enumerable.Range(0, menu.Count).Select(menu.GetLabelAt));

        page.ChooseContextMenuItem(link, menu.GetCommandIdAt(0));
        Assert.NotSame(page, Browser);
        Assert.Equal("http://site.test/linked", Browser.Address);
        TabProcess.Until(() => Sent("CREATETAB", "http://site.test/linked"));
    }

    [Fact]
    public void APageGoingFullscreenTakesTheWholeWindow()
    {
        Browser.RequestFullscreen(true);
        try
        {
            Assert.Equal(FormBorderStyle.None, Program.mainForm.FormBorderStyle);
            TabProcess.Until(() => Sent("SETFULLSCREEN", "True"));
        }
        finally
        {
            Browser.RequestFullscreen(false);
        }
    }

    [Fact]
    public void PagesShowNoScriptDialogs()
    {
        Assert.False(Browser.ShowJsDialog(CefJsDialogType.Alert, "Hello"));
    }

    [Fact]
    public void AFrameThatFailsToLoadLeavesThePageShown()
    {
        Cef.Network = r => new Response { Body = "page" };
        Browser.Load("http://site.test/");
        Browser.LoadHandler.OnLoadError(Browser, new LoadErrorEventArgs(Browser.GetBrowser(), new SubFrame(), CefErrorCode.ConnectionFailed, "failed", "http://frame.test/"));
        Assert.Equal("page", Browser.Html);
    }

    private class SubFrame : IFrame
    {
        public bool IsValid => true;
        public bool IsMain => false;
        public string Url => "http://frame.test/";
        public void LoadUrl(string url) { }
        public void LoadStringForUrl(string html, string url) { }
        public void Copy() { }
        public void Paste() { }
    }
}
