/*
 * Displays one cleaning protocol as a summary card and lets the user restore or delete its backup
 * or open its archived report. Assigning Protocol runs init, which sets which action links are
 * visible from the protocol's state and then fills every label through setLang. setLang pulls each
 * caption from App.Settings translations. The parameterless constructor also re-runs setLang
 * whenever the language changes. The click handlers pass work to the protocol or to the
 * BackupRestore dialog, and the delete handler calls init again afterwards.
 */
using System;
using WashAndGo.Api;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaction logic for Backup.xaml
    /// </summary>
    public partial class Backup : UserControl
    {
        private CleanProtocol m_protocol;
        /// <summary>
        /// The setter always calls init, so every assignment updates both link visibility and the
        /// translated texts, even when the same protocol is assigned again.
        /// </summary>
        public CleanProtocol Protocol { get { return m_protocol; } set { m_protocol = value; init(); } }
        /// <summary>
        /// Only init reads this flag. Set it before assigning Protocol; changing it later has no
        /// effect until Protocol is assigned again.
        /// </summary>
        public bool IsDetails { get; set; }

        public Backup(CleanProtocol protocol)
        {
            IsDetails = false;
            // InitializeComponent must run before Protocol is assigned, because the setter's init
            // call uses the named XAML elements.
            InitializeComponent();
            Protocol = protocol;
        }

        public Backup()
        {
            IsDetails = false;
            InitializeComponent();
            // Every LanguageChanged event calls setLang again, so an open card follows language
            // switches. The constructor that takes a protocol does not subscribe.
            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }

        private void setLang()
        {
            // Any exception from a lookup or assignment is swallowed, and the labels after it keep
            // their old text.
            try
            {
                // The protocol-specific lines need a protocol. With a null Protocol, only the
                // fixed captions below are set.
                if (Protocol != null)
                {
                    // Protocol.Time fills the {0} placeholder of the translated title format.
                    m_title.Text = String.Format(App.Settings.GetTranslatedString("cls.backup.title"), Protocol.Time);
                    m_memoryText.Text = Protocol.FileGarbageMegaBytes + App.Settings.GetTranslatedString("cls.backup.memory");
                    m_registryKeysText.Text = Protocol.TracesCount + " " + App.Settings.GetTranslatedString("cls.backup.registry");
                }
                m_hasBackupText.Text = App.Settings.GetTranslatedString("cls.backup.has.backup");
                m_restoreBackup.Text = App.Settings.GetTranslatedString("cls.backup.restore");
                m_deleteBackup.Text = App.Settings.GetTranslatedString("cls.backup.delete");
                m_protocolBackup.Text = App.Settings.GetTranslatedString("cls.backup.protocol");
            }
            catch { }
        }

        private void init()
        {
            
            if (Protocol != null)
            {
                // The report link appears only when the protocol names a PDF file. A null or empty
                // path collapses it.
                if (string.IsNullOrEmpty(Protocol.PdfFile))
                {
                    m_protocolBackup.Visibility = Visibility.Collapsed;
                }
                else
                {
                    m_protocolBackup.Visibility = Visibility.Visible;
                }
                
                // The backup note and both backup actions share one visibility, driven by
                // HasBackup.
                if (Protocol.HasBackup)
                {
                    m_hasBackupText.Visibility = Visibility.Visible;
                    m_deleteBackup.Visibility = Visibility.Visible;
                    m_restoreBackup.Visibility = Visibility.Visible;
                }
                else
                {
                    m_hasBackupText.Visibility = Visibility.Collapsed;
                    m_deleteBackup.Visibility = Visibility.Collapsed;
                    m_restoreBackup.Visibility = Visibility.Collapsed;
                }
                // Details mode overrides the HasBackup result and hides all three backup elements,
                // even when a backup exists.
                if (IsDetails)
                {
                    m_deleteBackup.Visibility = Visibility.Collapsed;
                    m_restoreBackup.Visibility = Visibility.Collapsed;
                    m_hasBackupText.Visibility = Visibility.Collapsed;
                }

            }
            // setLang runs last so the labels show the newly assigned protocol. It also runs when
            // Protocol is null.
            setLang();
        }

        private void m_deleteBackup_Click(object sender, MouseButtonEventArgs e)
        {
            // The backup is deleted only when the user answers Yes in the confirmation box.
            if (MessageBox.Show(App.Settings.GetTranslatedString("msg.delete.backup"), App.Settings.GetTranslatedString("msgtitle.delete.backup"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Protocol.DeleteBackup();
                // init runs again so the backup elements reflect the protocol's HasBackup state
                // after the deletion.
                init();
            }
        }

        private void m_restoreBackup_Click(object sender, MouseButtonEventArgs e)
        {
            // The restore dialog is modal and gets the same protocol. The card is not refreshed
            // after the dialog closes.
            Dialog.BackupRestore b = new Dialog.BackupRestore(Protocol);
            b.ShowDialog();
        }

        private void m_protocolBackup_Click(object sender, MouseButtonEventArgs e)
        {
            // init makes this link visible only when PdfFile is non-empty.
            Protocol.OpenZippedProtocol();
        }


        
    }
}
