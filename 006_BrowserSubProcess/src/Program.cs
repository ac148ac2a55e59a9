using System;
using System.Windows.Forms;

namespace BrowserSubProcess {
    /// <summary>
    /// The tab process of the browser: a window with the tabs' browsers, reporting to the main window.
    /// Arguments: the address of the first tab (about:blank when none) and the main window's channel name
    /// (without one, nothing is reported).
    /// </summary>
    public static class Program {
        public static MainForm mainForm;

        [STAThread]
        public static void Main(string[] args) {
            if (args.Length > 1) {
                InterCommunication.ChannelWPF = args[1];
            }
            Application.EnableVisualStyles();
            mainForm = new MainForm(args.Length > 0 ? args[0] : "about:blank");
            Application.Run(mainForm);
        }
    }
}
