using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;

namespace BrowserSubProcess {
    /// <summary>
    /// The window of the tab process: it shows the selected tab's browser over the whole window.
    /// </summary>
    public class MainForm : Form {
        public MainForm(string url) {
            Text = "BrowserSubProcess";
            ClientSize = new Size(1024, 768);
            showBrowser(BrowserWrapperHandling.createBrowser(url, WebBrowserWrapper.BrowserType.web).browser);
        }

        public void showBrowser(ChromiumWebBrowser browser) {
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            browser.BringToFront();
        }

        public void setOrUnsetFullscreen(bool fullscreen, bool notifyMainWindow) {
            FormBorderStyle = fullscreen ? FormBorderStyle.None : FormBorderStyle.Sizable;
            WindowState = fullscreen ? FormWindowState.Maximized : FormWindowState.Normal;
            if (notifyMainWindow) {
                InterCommunication.getInstance().sendSetFullScreen(fullscreen);
            }
        }
    }
}
