/*
 * Restores the backup of a cleaning protocol, either to the original locations or into a folder
 * the user picks. The constructor gets a Restore object from the protocol, subscribes to its
 * events and proposes a time-stamped folder on the desktop. The restore button asks for a password
 * when the protocol needs one, sets the target and starts the run. Every Restore event handler
 * uses Dispatcher.Invoke before it touches controls, and the handlers together decide when the
 * restore button is enabled again.
 */
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using WashAndGo.Api;
using MessageBox = System.Windows.MessageBox;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Interaction logic for BackupRestore.xaml
    /// </summary>
    public partial class BackupRestore : Window
    {
        /// <summary>
        /// One Restore is created in the constructor and reused for every attempt, so its password
        /// and path are overwritten before each Start.
        /// </summary>
        Restore m_restore;
        CleanProtocol m_protocol;
        public BackupRestore(CleanProtocol protocol)
        {
            InitializeComponent();
            m_protocol = protocol;
            m_backup.IsDetails = true;
            m_backup.Protocol = protocol;
            // The proposed target is the desktop path, a separator, and a name stamped with the
            // protocol time down to seven fractional digits, so each protocol gets its own folder
            // name.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (!path.EndsWith("/"))
                path = path.Insert(path.Length, "\\");
            path = path.Insert(path.Length, String.Format("WashAndGo_{0:yyyy-MM-dd HH_mm_ss.fffffff}", protocol.Time));
            m_newPath.Text = path;
            m_restore = protocol.Restore();
            m_restore.Started += m_restore_Started;
            m_restore.Finished += m_restore_Finished;
            m_restore.StatusChanged += m_restore_StatusChanged;
            m_restore.BadPassword += m_restore_BadPassword;
            m_restore.ExceptionHandler += m_restore_ExceptionHandler;
            // This subscription lasts as long as the window does, so the texts follow a language
            // switch. The direct call below sets the texts once before any change is raised.
            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }
        /// <summary>
        /// set the components translation
        /// </summary>
        private void setLang()
        {
            // A lookup that throws is swallowed, and texts already assigned keep their values.
            try
            {
                m_unzipToOriginalPath.Text = App.Settings.GetTranslatedString("dlg.restore.unzip.to.ori.path");

                m_changeText.Text = App.Settings.GetTranslatedString("dlg.restore.change");
                m_restoreText.Text = App.Settings.GetTranslatedString("dlg.restore.restore");

                m_cancelText.Text = App.Settings.GetTranslatedString("dlg.restore.cancel");
            }
            catch { }
        }

        private void m_restore_BadPassword(object sender, EventArgs e)
        {
            // Hides the progress area and enables the button again, so the user can retry with
            // another password.
            Dispatcher.Invoke(delegate()
            {
                MessageBox.Show(App.Settings.GetTranslatedString("msg.bad.password"));
                m_progressGrid.Visibility = Visibility.Collapsed;
                m_restoreButton.IsEnabled = true;
            });
        }
        private void m_restore_ExceptionHandler(object sender, Exception e)
        {
            Dispatcher.Invoke(delegate()
            {
                MessageBox.Show(e.Message);
                m_progressGrid.Visibility = Visibility.Collapsed;
                m_restoreButton.IsEnabled = true;
            });
        }

        private void m_restore_StatusChanged(object sender, EventArgs e)
        {
            refreshProgressBar();
        }

        private void m_restore_Finished(object sender, EventArgs e)
        {
            // Nothing is updated when IsBadPasswordOrException is set. In that case the
            // BadPassword and ExceptionHandler handlers reset the same controls and show their own
            // message.
            if (!m_restore.IsBadPasswordOrException)
                Dispatcher.Invoke(delegate()
                {
                    m_progressGrid.Visibility = Visibility.Collapsed;
                    m_restoreButton.IsEnabled = true;
                    refreshProgressBar();
                    if (m_restore.Canceled)
                        MessageBox.Show(App.Settings.GetTranslatedString("msg.restore.cancled"));
                    else
                        MessageBox.Show(App.Settings.GetTranslatedString("msg.restore.done"));
                    // After a cancel the window stays open so the run can be started again. A
                    // completed restore closes it.
                    if (!m_restore.Canceled)
                        Close();
                });
        }

        private void m_restore_Started(object sender, EventArgs e)
        {
            Dispatcher.Invoke(delegate()
            {
                m_progressGrid.Visibility = Visibility.Visible;
                refreshProgressBar();
            });
        }
        /// <summary>
        /// Shows FileOffset out of FileCount on the bar. The text reads as registry restore until
        /// RegistryDone is true, then as file restore. It is also called from inside other Invoke
        /// blocks; on the UI thread Invoke runs the delegate at once.
        /// </summary>
        void refreshProgressBar()
        {
            Dispatcher.Invoke(delegate()
            {
                m_progressBar.Maximum = m_restore.FileCount;
                m_progressBar.Value = m_restore.FileOffset;
                if (m_restore.RegistryDone)
                    m_info.Text = App.Settings.GetTranslatedString("dlg.restore.restore.files");
                else
                    m_info.Text = App.Settings.GetTranslatedString("dlg.restore.restore.registry");
            });
        }
        /// <summary>
        /// Replaces the proposed target with the folder picked in the WinForms browser. Cancelling
        /// the browser leaves the text as it is.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog())
            {
                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    m_newPath.Text = folderBrowserDialog1.SelectedPath;
                }
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // A user-defined password is asked for first, and cancelling that dialog returns
            // without starting. Without one, the password is set to null so a value from an
            // earlier attempt is not carried over.
            if (m_protocol.HasUserDefinedPassword)
            {
                EnterBackupPassword dlg = new EnterBackupPassword();
                if (dlg.ShowDialog() == true)
                {
                    m_restore.UserDefinedPassword = dlg.Password;
                }
                else
                    return;
            }
            else
                m_restore.UserDefinedPassword = null;
            m_progressBar.Value = 0;
            // When m_useNewEndPoint is checked, RestorePath is null and a Yes/No prompt must be
            // confirmed. Otherwise the text is parsed as a Uri, which throws UriFormatException
            // for text that is not an absolute path or URI.
            if (m_useNewEndPoint.IsChecked == true)
                m_restore.RestorePath = null;
            else
                m_restore.RestorePath = new Uri(m_newPath.Text);
            if (m_useNewEndPoint.IsChecked == true)
                if (MessageBox.Show(App.Settings.GetTranslatedString("msg.restore.backup"), App.Settings.GetTranslatedString("msgtitle.restore.backup"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
            // The button is disabled before Start so a second click cannot begin another run. The
            // event handlers enable it again.
            m_restoreButton.IsEnabled = false;
            m_restore.Start();
        }

        private void m_cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Requests cancellation. When Finished sees Canceled set, it shows the cancel message
            // and keeps the window open.
            m_restore.Cancel();
        }
    }
}
