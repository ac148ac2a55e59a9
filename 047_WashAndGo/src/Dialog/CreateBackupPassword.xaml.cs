using System.Windows;
using System.Windows.Input;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Sets the password the backups are saved with.
    /// </summary>
    public partial class CreateBackupPassword : Window
    {
        public CreateBackupPassword()
        {
            InitializeComponent();
            m_passwordText.Text = App.Settings.GetTranslatedString("dlg.createpw.1");
            m_passwordText2.Text = App.Settings.GetTranslatedString("dlg.createpw.2");
            m_cancelText.Text = App.Settings.GetTranslatedString("dlg.createpw.cancel");
            m_okayText.Text = App.Settings.GetTranslatedString("dlg.createpw.okay");
            m_password2.KeyUp += (sender, e) =>
            {
                if (e.Key == Key.Return)
                    m_okay_Click(null, null);
            };
        }

        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void m_okay_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(m_password.Password))
            {
                MessageBox.Show(App.Settings.GetTranslatedString("msg.enter.password"), App.Settings.GetTranslatedString("msgtitle.password.is.empty"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (m_password.Password != m_password2.Password)
            {
                MessageBox.Show(App.Settings.GetTranslatedString("msg.password.not.equal"), App.Settings.GetTranslatedString("msgtitle.password.repetition"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            App.Settings.BackupPassword = m_password.Password;
            DialogResult = true;
        }

        /// <summary>
        /// An existing backup password must be entered first. True when the password was set.
        /// </summary>
        public static bool SetPassword()
        {
            if (App.Settings.HasBackupPassword && !EnterPassword.AskForPassword(App.Settings.BackupPassword))
                return false;
            return new CreateBackupPassword().ShowDialog() == true;
        }
    }
}
