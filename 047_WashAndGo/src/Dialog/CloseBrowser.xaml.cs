using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Dialog {
    /// <summary>
    /// Interaction logic for CloseBrowser.xaml
    /// </summary>
    public partial class CloseBrowser : Window {
        #region public properties
        /// <summary>
        /// Gets the action, should the browser be marked or ignored.
        /// </summary>
        public Actions Action { get; private set; } = Actions.IgnoreBrowser;

        /// <summary>
        /// Set this bool to highlight Edge; otherwise it is dimmed.
        /// </summary>
        public bool Edge {
            get {
                // Highlight is read back from the opacity, so only exactly 1 counts as shown; any
                // other value, including the 0.3 dim level, reads as false.
                return m_edge.Opacity == 1;
            }
            set {
                if(value) {
                    // Highlighted state; the getter compares against this exact value.
                    m_edge.Opacity = 1;
                } else {
                    // Dim level matching the opacity each entry starts with in the XAML.
                    m_edge.Opacity = 0.3; 
                }
            }
        }

        /// <summary>
        /// Set this bool to highlight Firefox; otherwise it is dimmed.
        /// </summary>
        public bool FireFox {
            get {
                // Same rule as Edge: only an opacity of exactly 1 reads as highlighted.
                return m_firefox.Opacity == 1;
            }
            set {
                if(value) {
                    m_firefox.Opacity = 1;
                } else {
                    m_firefox.Opacity = 0.3; 
                }
            }
        }

        /// <summary>
        /// Set this bool to highlight the Internet Explorer; otherwise it is dimmed.
        /// </summary>
        public bool InternetExplorer {
            get {
                return m_ie.Opacity == 1;
            }
            set {
                if(value) {
                    m_ie.Opacity = 1;
                } else {
                    m_ie.Opacity = 0.3; 
                }
            }
        }

        /// <summary>
        /// Set this bool to highlight Chrome; otherwise it is dimmed.
        /// </summary>
        public bool Chrome {
            get {
                return m_chrome.Opacity == 1;
            }
            set {
                if(value) {
                    m_chrome.Opacity = 1;
                } else {
                    m_chrome.Opacity = 0.3; 
                }
            }
        }

        /// <summary>
        /// Set this bool to highlight Opera; otherwise it is dimmed.
        /// </summary>
        public bool Opera {
            get {
                return m_opera.Opacity == 1;
            }
            set {
                if(value) {
                    m_opera.Opacity = 1;
                } else {
                    m_opera.Opacity = 0.3; 
                }
            }
        }

        /// <summary>
        /// Set this bool to highlight Safari; otherwise it is dimmed.
        /// </summary>
        public bool Safari {
            get {
                return m_safari.Opacity == 1;
            }
            set {
                if(value) {
                    m_safari.Opacity = 1;
                } else {
                    m_safari.Opacity = 0.3; 
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Action starts as IgnoreBrowser, so closing the window without a button leaves that value
        /// in place.
        /// </summary>
        public CloseBrowser() {
            InitializeComponent();

            // Set before the handlers matter, but setting IsChecked here raises Checked or
            // Unchecked, which writes the same value back to the settings.
            m_showBrowserActions.IsChecked = App.Settings.ShowBrowserActionDialog;
            // The handler stays subscribed to the application-wide settings after this window
            // closes, so every instance built keeps being called and stays referenced.
            App.Settings.LanguageChanged += (e, o) => setLang();

            setLang();
        }

        /// <summary>
        /// Any failed lookup stops the remaining assignments, and those texts keep whatever they
        /// held before; the exception is swallowed.
        /// </summary>
        private void setLang() {
            try {
                m_title.Text = App.Settings.GetTranslatedString("dlg.closebrowser.title");
                m_info.Text = App.Settings.GetTranslatedString("dlg.closebrowser.info");

                m_closeBrowserText.Text = App.Settings.GetTranslatedString("dlg.closebrowser.close.browser");
                m_ignoreBrowserText.Text = App.Settings.GetTranslatedString("dlg.closebrowser.ignore.browser");

                m_showAgainText.Text = App.Settings.GetTranslatedString("dlg.closebrowser.show.again");
            }catch{}
        }

        private void m_ignoreBrowser_Click(object sender, RoutedEventArgs e) {
            Action = Actions.IgnoreBrowser;
            // Setting DialogResult closes a window opened with ShowDialog, so both buttons end the
            // dialog with true and the choice lives only in Action.
            DialogResult = true;
        }

        private void m_closeBrowser_Click(object sender, RoutedEventArgs e) {
            Action = Actions.CloseBrowser;
            DialogResult = true;
        }

        /// <summary>
        /// Writes straight to the settings on every toggle, with no step to undo it if the dialog
        /// is left by closing the window.
        /// </summary>
        private void m_showBrowserActions_Checked(object sender, RoutedEventArgs e) {
            App.Settings.ShowBrowserActionDialog = true;
        }

        private void m_showBrowserActions_Unchecked(object sender, RoutedEventArgs e) {
            App.Settings.ShowBrowserActionDialog = false;
        }

        #region actions
        /// <summary>
        /// The Actions to do
        /// </summary>
        public enum Actions {
            IgnoreBrowser, CloseBrowser
        }
        #endregion
    }
}
