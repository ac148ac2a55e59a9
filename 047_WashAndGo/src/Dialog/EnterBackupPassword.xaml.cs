using System.Windows;
using System.Windows.Input;

namespace WashAndGo.Dialog {
    /// <summary>
    /// Kleine Dialogklasse um sich das passwort eingeben zu lassen
    /// </summary>
    public partial class EnterBackupPassword : Window {
        #region properties

        /// <summary>
        /// Gets the backup passwort
        /// </summary>
        public string Password {
            // Returned as plain text, and still returned when the dialog was cancelled; check the
            // ShowDialog result first.
            get {
                return m_password.Password;
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Generates a new instance with default values
        /// </summary>
        public EnterBackupPassword() {
            InitializeComponent();

            App.Settings.LanguageChanged += (e, o) => setLang();

            setLang();

            // Return submits the entered text just like the okay button.
            m_password.KeyUp += M_enterPasswordText_KeyUp;
        }

        private void M_enterPasswordText_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key.Equals(Key.Return)) {
                m_okay_Click(null , null);
            }
        }
        #endregion

        #region methodes

        /// <summary>
        /// sets the Language
        /// </summary>
        private void setLang() {
            try {
                m_enterPasswordText.Text = App.Settings.GetTranslatedString("dlg.enterbackuppw.title");
                m_cancelText.Text = App.Settings.GetTranslatedString("dlg.enterbackuppw.cancel");
                m_okayText.Text = App.Settings.GetTranslatedString("dlg.enterbackuppw.okay");
            } catch { }
        }
        #endregion

        #region events

        /// <summary>
        /// The okay button clicked evetn
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">The event arg</param>
        private void m_okay_Click(object sender, RoutedEventArgs e) {
            // No check is done on the entered text, so even an empty password is accepted here.
            DialogResult = true;
        }

        /// <summary>
        /// The cancel button clicked event
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">The event arg</param>
        private void m_cancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
        }
        #endregion
    }
}
