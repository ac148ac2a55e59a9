using System.Windows;
using System.Windows.Input;

namespace WashAndGo.Dialog {
    /// <summary>
    /// Interaktionslogik für EnterPassword.xaml
    /// </summary>
    public partial class EnterPassword : Window {
        #region variables

        /// <summary>
        /// Plain string compared as-is; null never matches, because a PasswordBox returns an empty
        /// string, not null.
        /// </summary>
        private string m_correctPassword;
        #endregion

        #region constructors

        /// <summary>
        /// creates a new instance with a specified password
        /// </summary>
        /// <param name="correctPassword"></param>
        public EnterPassword(string correctPassword) {
            // Stored before InitializeComponent, so it is in place before any handler can run.
            m_correctPassword = correctPassword;

            InitializeComponent();

            App.Settings.LanguageChanged += (e, o) => setLang();

            setLang();

            m_password.KeyUp += M_password_KeyUp;
        }

        private void M_password_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key.Equals(Key.Return)) {
                m_okay_Click(null , null);
            }
        }

        /// <summary>
        /// sets the Language
        /// </summary>
        private void setLang() {
            try {
                m_enterPasswordText.Text = App.Settings.GetTranslatedString("dlg.enterpw.title");
                m_cancelText.Text = App.Settings.GetTranslatedString("dlg.enterpw.cancel");
                m_okayText.Text = App.Settings.GetTranslatedString("dlg.enterpw.okay");
            } catch { }
        }

        /// <summary>
        /// creates a new instance with the password stoored in the settings.
        /// </summary>
        public EnterPassword() {
            // Reads the settings password once; later changes to App.Settings do not affect an
            // open dialog.
            m_correctPassword = App.Settings.Password;

            // This overload never calls setLang or subscribes to language changes, so its button
            // and prompt texts stay as set in the XAML.
            InitializeComponent();

            m_password.KeyUp += M_password_KeyUp;
        }
        #endregion

        
        #region events

        /// <summary>
        /// The chancel button was clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_cancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }

        /// <summary>
        /// the okay button was clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_okay_Click(object sender, RoutedEventArgs e) {
            // Exact, case-sensitive comparison. On mismatch the dialog stays open so the user can
            // try again.
            if(m_password.Password == m_correctPassword) {
                DialogResult = true;
            } else {
                MessageBox.Show(App.Settings.GetTranslatedString("msg.bad.password2"), App.Settings.GetTranslatedString("msgtitle.bad.password"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion


        #region static methodes

        /// <summary>
        /// show a password dialog and returns true or false
        /// </summary>
        /// <param name="correctPassword">the password for the comparison</param>
        /// <returns>True only, if the correct password was entered. Otherwise false.</returns>
        public static bool AskForPassword(string correctPassword) {
            var cr = new EnterPassword(correctPassword);
            // Closing the window or cancelling gives false; only a matching entry gives true.
            return (cr.ShowDialog().HasValue) ? cr.DialogResult.Value : false;
        }

        /// <summary>
        /// show a password dialog and returns true or false
        /// Comparing with the password in the App.Settings
        /// </summary>
        /// <returns>True only, if the correct password was entered. Otherwise false.</returns>
        public static bool AskForPassword() {
            var cr = new EnterPassword();
            return (cr.ShowDialog().HasValue) ? cr.DialogResult.Value : false;
        }
        #endregion
    }
}
