/*
 * Handles browser display events. A fullscreen change is the only event acted on; console messages
 * and tooltips are reported as handled, so CEF does its default output for neither.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using CefSharp;

namespace BrowserSubProcess.EventHandler
{
    internal class DisplayHandler : IDisplayHandler
    {
        public void OnAddressChanged(IWebBrowser browserControl, AddressChangedEventArgs addressChangedArgs)
        {
        }

        /// <summary>
        /// Returning true stops CEF from logging the message to its console output.
        /// </summary>
        public bool OnConsoleMessage(IWebBrowser browserControl, ConsoleMessageEventArgs consoleMessageArgs)
        {
            return true;
        }

        public void OnFaviconUrlChange(IWebBrowser browserControl, IBrowser browser, IList<string> urls)
        {
        }

        /// <summary>
        /// Fullscreen is applied to the main form on its UI thread through Invoke, which blocks
        /// until done, and only then announced to the other process.
        /// </summary>
        public void OnFullscreenModeChange(IWebBrowser browserControl, IBrowser browser, bool fullscreen)
        {
            Program.mainForm.Invoke((MethodInvoker)delegate
            {
                Program.mainForm.setOrUnsetFullscreen(fullscreen, false);
            });
            InterCommunication.getInstance().sendSetFullScreen(fullscreen);
        }

        public void OnStatusMessage(IWebBrowser browserControl, StatusMessageEventArgs statusMessageArgs)
        {
        }

        public void OnTitleChanged(IWebBrowser browserControl, TitleChangedEventArgs titleChangedArgs)
        {
        }

        /// <summary>
        /// True marks the tooltip as handled, so CEF shows none.
        /// </summary>
        public bool OnTooltipChanged(IWebBrowser browserControl, string text)
        {
            return true;
        }
    }
}
