/*
 * Controls pop-up creation and closing for browser windows. Pop-ups are either blocked outright or
 * opened with their size and position forced into sane values on the primary screen. DoClose lets
 * the normal close go ahead only for disposed or pop-up browsers.
 */
using System.Windows;

using CefSharp;
using CefSharp.WinForms;

namespace BrowserSubProcess.EventHandler
{
    internal class BrowserLifeSpanHandler : ILifeSpanHandler
    {

        public BrowserLifeSpanHandler()
        {

        }

        /// <summary>
        /// Returning false lets CEF continue its normal close; every other browser gets true, so
        /// its close is treated as handled here.
        /// </summary>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            if (browser.IsDisposed || browser.IsPopup)
            {
                return false;
            }
            return true;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {

        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {

        }


        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser,
            IFrame frame, string targetUrl, string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures,
            IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // Returning true cancels the pop-up; newBrowser must still be assigned because it is
            // an out parameter.
            if (Global.blockPopUps)
            {
                newBrowser = null;
                return true;
            }

            // A pop-up with a width or height under 1 opens at 800x600; an X or Y that is negative
            // or beyond the primary screen's width or height is moved to 0.
            if (windowInfo.Width < 1)
            {
                windowInfo.Width = 800;
            }
            if (windowInfo.Height < 1)
            {
                windowInfo.Height = 600;
            }
            if (windowInfo.X < 0 || windowInfo.X > SystemParameters.PrimaryScreenWidth)
            {
                windowInfo.X = 0;
            }
            if (windowInfo.Y < 0 || windowInfo.Y > SystemParameters.PrimaryScreenHeight)
            {
                windowInfo.Y = 0;
            }

            browserSettings = ((ChromiumWebBrowser)browserControl).BrowserSettings;
            // A null newBrowser with false lets CEF create the pop-up itself, using the adjusted
            // windowInfo.
            newBrowser = null;
            return false;
        }
    }
}
