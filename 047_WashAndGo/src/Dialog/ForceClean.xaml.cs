/*
 * A modal window that shows a caller-supplied message and returns the user's OK or Cancel choice
 * through Ask. It also has a checkbox that writes the AutoCleaningForce setting back as soon as it
 * is toggled.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Interaktionslogik für ForceClean.xaml
    /// </summary>
    public partial class ForceClean : Window
    {
        public string Text
        {
            get
            {
                return m_text.Text;
            }
            set
            {
                m_text.Text = value;
            }
        }

        

        public ForceClean()
        {
            InitializeComponent();
            m_AutoCleaningForce.IsChecked = App.Settings.AutoCleaningForce;

            App.Settings.LanguageChanged += (object e, EventArgs o) => { setLang(); };
            setLang();
        }

        private void setLang()
        {
            try
            {
                m_cancelText.Text = App.Settings.GetTranslatedString("dlg.mp.cancel");
                m_okayText.Text = App.Settings.GetTranslatedString("dlg.mp.okay");
                m_autoCleaningForceText.Text = App.Settings.GetTranslatedString("dlg.mp.force.text");
                m_autoCleaningForceText2.Text = App.Settings.GetTranslatedString("dlg.mp.force.text2");
            }
            catch { }
        }

        private void m_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void m_okay_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// Returns true only when ShowDialog yields true. Cancel, and closing the window with no
        /// choice (null), both give false.
        /// </summary>
        public static bool Ask(string text)
        {
            if (new ForceClean() { Text = text }.ShowDialog() != true)
                return false;

            return true;
        }

        private void m_AutoCleaningForce_Checked(object sender, RoutedEventArgs e)
        {
            // The setting changes immediately on toggle, whether or not the dialog ends with OK.
            App.Settings.AutoCleaningForce = true;
        }

        private void m_AutoCleaningForce_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.AutoCleaningForce = false;
        }            
    }
}
