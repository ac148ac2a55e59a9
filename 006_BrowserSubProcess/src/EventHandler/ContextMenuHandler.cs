/*
 * Builds and runs the right-click menu for page content. Before the menu opens, CEF's default
 * entries are cleared. Custom entries for links, images and copy/paste are added only when the
 * selected browser wrapper is of web type. A chosen command is matched against the same integer
 * ids and carried out. RunContextMenu returns false, so CEF itself displays the menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms;

namespace BrowserSubProcess.EventHandler
{
	internal class ContextMenuHandler : IContextMenuHandler
	{

		// Context Menu Ids
		const int ShowDevTools = 26501;
		/// <summary>
		/// Each id is cast to CefMenuCommand when an item is added and compared back as an int in
		/// OnContextMenuCommand, so adding and handling must use the same constant.
		/// </summary>
		const int CloseDevTools = 26502;
		const int SaveImageAs = 26503;
		const int SaveAsPdf = 26504;
		const int SaveLinkAs = 26505;
		const int CopyLinkAddress = 26506;
		const int OpenLinkInNewTab = 26507;
		const int Copy = 26508;
		const int Paste = 26509;
        
		public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
		{
			// Remove all entries on a page
			model.Clear();

			// Other browser types are left with the cleared model and get no entries.
			if (BrowserWrapperHandling.getSelectedBrowser().browserType == WebBrowserWrapper.BrowserType.web)
			{

                //add right click features on web browser tabs
                if (model.Count > 0)
                {
                    model.AddSeparator();
                }

                // Link entries appear only when a link was right-clicked. Right-clicking a linked
                // image, for example, gives new tab, copy link, a separator, save image, copy and
                // paste.
                if (parameters.LinkUrl != "")
                {
                    model.AddItem((CefMenuCommand)OpenLinkInNewTab, LanguageHelper.g("newtab"));
                    model.AddItem((CefMenuCommand)CopyLinkAddress, LanguageHelper.g("copylink"));
                    model.AddSeparator();
                }

                // Both image contents and a source URL are required, because saving starts a
                // download of SourceUrl.
                if (parameters.HasImageContents && parameters.SourceUrl != "")
                {
                    model.AddItem((CefMenuCommand)SaveImageAs, LanguageHelper.g("saveimage"));
                }
                // Copy and Paste are added for every web-type menu, whatever was clicked.
                model.AddItem((CefMenuCommand)Copy, LanguageHelper.g("copy"));
                model.AddItem((CefMenuCommand)Paste, LanguageHelper.g("paste"));


            }
        }

        /// <summary>
        /// Clears the WinForms ContextMenu of the control once the CEF menu closes.
        /// </summary>
        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            var chromiumWebBrowser = ((ChromiumWebBrowser)browserControl);
            chromiumWebBrowser.ContextMenu = null;
        }

        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame,
            IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Copies each entry's label and command id, in menu order, into a list; an empty model
        /// gives an empty list.
        /// </summary>
        private static IEnumerable<Tuple<String, CefMenuCommand>> GetMenuItems(IMenuModel model)
        {
            var items = new List<Tuple<String, CefMenuCommand>>();
            for (int i = 0; i < model.Count; i++)
            {
                var itemLabel = model.GetLabelAt(i);
                var itemId = model.GetCommandIdAt(i);
                items.Add(new Tuple<string, CefMenuCommand>(itemLabel, itemId));
            }

            return items;
        }

        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            // Each id matches at most one branch, and any exception from an action is caught here,
            // so a failed command does not propagate into CEF.
            try
            {
                if ((int)commandId == SaveImageAs)
                {
                    // Saving an image or link starts an ordinary download through the browser
                    // host, so it follows the browser's download handling.
                    browser.GetHost().StartDownload(parameters.SourceUrl);
                }

                if ((int)commandId == SaveLinkAs)
                {
                    browser.GetHost().StartDownload(parameters.LinkUrl);
                }

                if ((int)commandId == OpenLinkInNewTab)
                {
                    // The new tab is created through InterCommunication rather than inside this
                    // browser.
                    InterCommunication.getInstance().createTabAndSendItToWPF(parameters.LinkUrl, WebBrowserWrapper.BrowserType.web, true);
                }


                if ((int)commandId == CopyLinkAddress)
                {
                    Clipboard.SetText(parameters.LinkUrl);
                }

                if ((int)commandId == Copy)
                {
                    browser.FocusedFrame.Copy();
                }

                if ((int)commandId == Paste)
                {
                    browser.FocusedFrame.Paste();
                }
            }
            catch (Exception ex)
            {

            }
            // Returning false reports the command as not handled here.
            return false;
        }
    }



}
