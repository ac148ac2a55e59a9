/*
 * A first-run window that asks which cleaning categories to enable: browsers, email, office files
 * and the downloads folder. When the window has rendered, all four checkboxes are reset to
 * unchecked. Saving loads the application catalogue and sets IgnoredByCleaner on fixed entries
 * according to each box.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace WashAndGo.Dialog
{
    /// <summary>
    /// Interaktionslogik für InitQuestions.xaml
    /// </summary>
    public partial class InitQuestions : Window
    {
        /// <summary>
        /// Reads IsChecked through .Value, so the checkbox must hold true or false rather than
        /// null. The same holds for the three properties below.
        /// </summary>
        public bool CleanBrowsers
        {
            get
            {
                return m_browserCheckBox.IsChecked.Value;
            }
        }

        public bool CleanEmails
        {
            get
            {
                return m_mailCheckBox.IsChecked.Value;
            }
        }

        public bool CleanOfficeFiles
        {
            get
            {
                return m_officeCheckBox.IsChecked.Value;
            }
        }

        public bool CleanDownloadFolder
        {
            get
            {
                return m_downloadsCheckBox.IsChecked.Value;
            }
        }

        public InitQuestions()
        {
            InitializeComponent();

            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }

        /// <summary>
        /// Runs from Window_Rendered, so it overrides any initial checkbox state set in the XAML.
        /// </summary>
        private void InitializePreSelection()
        {
            var allFiles = WashAndGo.Api.Search.GetAllSoftwares("WashAndGo", Log.ErrorHandler);
            var applicationsInDictionary = WashAndGo.Api.Search.GetAllApplicationsInDictionary(allFiles);

            m_browserCheckBox.IsChecked = false;
            m_mailCheckBox.IsChecked = false;
            m_officeCheckBox.IsChecked = false;
            m_downloadsCheckBox.IsChecked = false;
        }

        private void setLang()
        {
            try
            {
                m_title.Text = App.Settings.GetTranslatedString("dlg.inti.title");
                m_browserTitle.Text = App.Settings.GetTranslatedString("dlg.inti.browser.title");
                m_browserText.Text = App.Settings.GetTranslatedString("dlg.inti.browser.text");
                m_officeTitle.Text = App.Settings.GetTranslatedString("dlg.init.office.title");
                m_officeText.Text = App.Settings.GetTranslatedString("dlg.init.office.text");
                m_emailTitle.Text = App.Settings.GetTranslatedString("dlg.inti.email.title");
                m_emailText.Text = App.Settings.GetTranslatedString("dlg.inti.email.text");                
                m_saveText.Text = App.Settings.GetTranslatedString("dlg.inti.save.text");
            }
            catch { }
        }

        /// <summary>
        /// Each fixed key selects one catalogue entry, grouped by the checkbox that governs it. An
        /// entry is ignored by the cleaner when its box is unchecked. For example, a checked
        /// browser box sets IgnoredByCleaner to false on all fifteen browser entries.
        /// </summary>
        private void m_save_Click(object sender, RoutedEventArgs e)
        {
            var allSoftwares = WashAndGo.Api.Search.GetAllSoftwares("WashAndGo", Log.ErrorHandler);
            var applicationsInDictionary = WashAndGo.Api.Search.GetAllApplicationsInDictionary(allSoftwares);

            applicationsInDictionary[634249845949564409].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845853038889].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845866019631].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845866319648].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845746782811].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634256795788775367].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845749782983]. IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634255087598004569].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634308782128499830].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634256937763345848].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634330213872374807].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634310473115455546].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[634249845749082943].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[635487910827286701].IgnoredByCleaner = !CleanBrowsers;
            applicationsInDictionary[635939010482799088].IgnoredByCleaner = !CleanBrowsers;

            // The four email entries follow CleanEmails.
            applicationsInDictionary[634363078405244768].IgnoredByCleaner = !CleanEmails;
            applicationsInDictionary[634363079210590831].IgnoredByCleaner = !CleanEmails;
            applicationsInDictionary[634363078607486336].IgnoredByCleaner = !CleanEmails;
            applicationsInDictionary[634383762309617317].IgnoredByCleaner = !CleanEmails;


            // The office-file and download-folder groups each govern a single entry.
            applicationsInDictionary[634263710574893307].IgnoredByCleaner = !CleanOfficeFiles;
            applicationsInDictionary[636289894816788481].IgnoredByCleaner = !CleanDownloadFolder;

            // Setting DialogResult closes the modal window and reports true to the caller of
            // ShowDialog.
            this.DialogResult = true;
        }

        private void Window_Rendered(object sender, EventArgs e)
        {
            InitializePreSelection();
        }

    }
}
