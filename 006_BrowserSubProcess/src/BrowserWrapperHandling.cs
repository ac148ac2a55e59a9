using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BrowserSubProcess.EventHandler;
using CefSharp;
using CefSharp.WinForms;

namespace BrowserSubProcess {
    /// <summary>
    /// One tab: its id (as the main window knows it), its kind and its browser with this process's handlers.
    /// </summary>
    public class WebBrowserWrapper {
        public enum BrowserType {
            web
        }

        public readonly string id;
        public readonly BrowserType browserType;
        public readonly ChromiumWebBrowser browser;

        public WebBrowserWrapper(string id, string url, BrowserType browserType) {
            this.id = id;
            this.browserType = browserType;
            browser = new ChromiumWebBrowser(url) {
                RequestHandler = new RequestHandler(),
                LoadHandler = new BrowserLoadHandler(),
                DownloadHandler = new BrowserDownloadHandler(),
                LifeSpanHandler = new BrowserLifeSpanHandler(),
                DisplayHandler = new DisplayHandler(),
                MenuHandler = new ContextMenuHandler(),
                JsDialogHandler = new JsDialogHandler(),
                FocusHandler = new FocusHandler()
            };
        }
    }

    /// <summary>
    /// The tabs of this process. The newest tab is the selected one, until it is closed.
    /// </summary>
    public static class BrowserWrapperHandling {
        private static readonly List<WebBrowserWrapper> browsers = new List<WebBrowserWrapper>();
        private static WebBrowserWrapper selectedBrowser;

        /// <summary>Call it on the window's thread: the browser is a control.</summary>
        public static WebBrowserWrapper createBrowser(string url, WebBrowserWrapper.BrowserType browserType) {
            var wbw = new WebBrowserWrapper(Guid.NewGuid().ToString(), url, browserType);
            lock (browsers) {
                browsers.Add(wbw);
                selectedBrowser = wbw;
            }
            return wbw;
        }

        public static void closeBrowser(string id) {
            WebBrowserWrapper wbw;
            lock (browsers) {
                wbw = browsers.FirstOrDefault(b => b.id == id);
                if (wbw == null) {
                    return;
                }
                browsers.Remove(wbw);
                if (selectedBrowser == wbw) {
                    selectedBrowser = browsers.LastOrDefault();
                }
            }
            Program.mainForm.Invoke((MethodInvoker)wbw.browser.Dispose);
        }

        public static WebBrowserWrapper getSelectedBrowser() {
            return selectedBrowser;
        }

        public static WebBrowserWrapper getBrowser(IBrowser browser) {
            lock (browsers) {
                return browsers.FirstOrDefault(b => b.browser.GetBrowser().Identifier == browser.Identifier);
            }
        }

        public static string getId(IWebBrowser browser) {
            lock (browsers) {
                return browsers.FirstOrDefault(b => b.browser == browser)?.id;
            }
        }

        /// <summary>The address the tab loads or shows.</summary>
        public static string getLastUrl(IWebBrowser browser) {
            return browser.Address;
        }
    }
}
