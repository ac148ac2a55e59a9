/*
 * Tools panel: sets translated labels and refreshes them when the language changes, shows the
 * god-mode entry only on Windows 7, and has each button start an external program or switch to
 * another dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Forms
{
    /// <summary>
    /// Interaktionslogik für Tools.xaml
    /// </summary>
    public partial class Tools : UserControl
    {
        public Tools()
        {
            InitializeComponent();
            // Any version other than Windows 7 collapses the god-mode entry, so it takes no space
            // in the layout.
            if (GuiUtils.Helper.GetOSVersion() != GuiUtils.Helper.WindowsVersion.Windows7)
            {
                this.m_godMode.Visibility = Visibility.Collapsed;
            }

            App.Settings.LanguageChanged += (e, o) => { this.setLang(); };
            this.setLang();
        }

        /// <summary>
        /// Any exception while fetching a translation is swallowed, leaving the labels unchanged.
        /// </summary>
        private void setLang()
        {
            try
            {
                this.m_title.Text = App.Settings.GetTranslatedString("dlg.forms.tools.title");

                this.m_folderVisulizerTitle.Text = App.Settings.GetTranslatedString("dlg.forms.tools.fv.title");
                this.m_folderVisulizerText.Text = App.Settings.GetTranslatedString("dlg.forms.tools.fv.text");

                this.m_uninstallTitle.Text = App.Settings.GetTranslatedString("dlg.forms.tools.uninstall.title");
                this.m_uninstallText.Text = App.Settings.GetTranslatedString("dlg.forms.tools.uninstall.text");

                this.m_shredderTitle.Text = App.Settings.GetTranslatedString("dlg.forms.tools.shredder.title");
                this.m_shredderText.Text = App.Settings.GetTranslatedString("dlg.forms.tools.shredder.text");

                this.m_godMode.Text = App.Settings.GetTranslatedString("dlg.forms.tools.godmode");

                this.m_fileshredder_Button.Content = App.Settings.GetTranslatedString("dlg.forms.tools.delete");
                this.m_uninstaller_Button.Content = App.Settings.GetTranslatedString("dlg.forms.tools.remove");
                this.folderVisualizerButton.Content = App.Settings.GetTranslatedString("dlg.forms.tools.analyze");
            }
            catch
            {
            }
        }

        private void m_folderVisualizer_Click(object sender, RoutedEventArgs e)
        {
            // Starts FolderVisualizer.exe from the application's own directory.
            GuiUtils.Helper.CreateProcess(AbCommons.Helper.ApplicationPathHelper.GetApplicationPath() + "\\FolderVisualizer.exe");
        }

        private void m_uninstaller_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows Control Panel applet for installed programs.
            GuiUtils.Helper.CreateProcess("control.exe", "appwiz.cpl");
        }

        private void m_godMode_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            App.OpenGodeMode();
        }

        private void m_fileshredder_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the current view with a new file-shredder dialog.
            MainWindow.SwitchToDialog(new WashAndGo.Dialog.FileShredder());
        }
    }
}
