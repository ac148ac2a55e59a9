/*
 * Tracks a 30-day period per installed version and shows a buy dialog during it and after it.
 * Check is the entry point: on the first run for the current version string it only writes the
 * install time under HKLM\SOFTWARE\wgo. On later runs it reads that time back and shows the dialog
 * with the days left, or with the expired text. Yes opens the translated link and closes the
 * dialog; no only closes it.
 */
using GuiUtils;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace WashAndGo.Dialog
{
    /// <summary>
    /// Interaction logic for BuyForm.xaml
    /// </summary>
    public partial class BuyForm : Window
    {
        public BuyForm()
        {
            InitializeComponent();
            m_yes.Title = App.Settings.GetTranslatedString("dlg.buy.info.yes.title");
            m_yes.Info = App.Settings.GetTranslatedString("dlg.buy.info.yes.info");
            m_no.Title = App.Settings.GetTranslatedString("dlg.buy.info.no");
        }

        private void m_yes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GuiUtils.Helper.CreateProcess(App.Settings.GetTranslatedString("dlg.buy.link"));
            Close();
        }

        private void m_no_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        public static void SetKey()
        {
            // Stores DateTime.Now.Ticks in a value named after the installed version string.
            // CreateSubKey opens the key or creates it if it is missing.
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\wgo");
            key.SetValue(App.GetInstalledVersionStringForTestVersion(), DateTime.Now.Ticks);
            key.Close();
        }

        /// <summary>
        /// True only if a value named exactly like the current version string exists, so another
        /// version gets its own period.
        /// </summary>
        public static bool Exsits()
        {
            bool returnValue = false;
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\wgo");
            if (key != null)
            {
                string keyVersionValue = App.GetInstalledVersionStringForTestVersion();
                foreach (string s in key.GetValueNames())
                    if (s == keyVersionValue) returnValue = true;
                key.Close();
            }
            return returnValue;
        }

        public static DateTime GetInstallDateTime()
        {
            // When the key is missing, or the value is missing or not a tick count, the fallback
            // date is kept. Check then computes a negative day count and treats the period as
            // over.
            DateTime returnValue = new DateTime(1970, 1, 1);
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\wgo");
            if (key != null)
            {
                try { returnValue = new DateTime(Int64.Parse(key.GetValue(App.GetInstalledVersionStringForTestVersion()).ToString())); }
                catch { }
                key.Close();
            }
            return returnValue;
        }

        public static bool Check()
        {
            if (Exsits())
            {
                DateTime instTime = BuyForm.GetInstallDateTime();
                // Days truncates to whole days: 10.9 days since install gives 30 - 10 = 20 days
                // left. From 30 elapsed days on the result is 0 or less, and the method returns
                // false.
                int days = 30 - (DateTime.Now - instTime).Days;
                BuyForm frm = new BuyForm();
                if (days > 0)
                {
                    frm.m_infoText.Text = String.Format(App.Settings.GetTranslatedString("dlg.buy.info.1"), days);
                    frm.ShowDialog();
                    return true;
                }
                else
                {
                    frm.m_infoText.Text = App.Settings.GetTranslatedString("dlg.buy.info.2");
                    frm.ShowDialog();
                    return false;
                }
            }
            SetKey();
            return true;
        }
    }
}
