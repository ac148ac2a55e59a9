/*
 * Asks the user for an activation code and closes with DialogResult true only once the code is
 * accepted. Each edit in the text box rechecks the code's format, and the activate button stays
 * disabled until the format matches. On click, the code is accepted either by comparing it with
 * one fixed value or by an HTTP request to the configured code URL. If the check fails, the reason
 * is written to the status text block and the dialog stays open.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace WashAndGo.Dialog.CB
{
    /// <summary>
    /// Interaction logic for CBSerial.xaml
    /// </summary>
    public partial class CBSerial : Window
    {
        /// <summary>
        /// Set by tbSerialNumber_TextChanged and checked again in BtnActivate_Click, so a disabled
        /// button is not the only guard.
        /// </summary>
        private bool _validKeyLength;

        public CBSerial()
        {
            InitializeComponent();
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (_validKeyLength)
            {
                // The fixed code is matched case-insensitively because of the lowercasing. Any
                // other code goes to the online check, which can block the UI for up to its
                // timeout.
                if (tbSerialNumber.Text.ToLowerInvariant().Equals("xxxx-xxx") || SerialOnlineCheck(tbSerialNumber.Text.ToLowerInvariant()))
                {
                    DialogResult = true;
                    Close();
                }
            }
        }

        private bool SerialOnlineCheck(string serial)
        {
            // The request URL is the CBCodeURL setting followed directly by the text box content,
            // with no separator added.
            WebRequest request = WebRequest.Create(string.Format(Properties.Settings.Default.CBCodeURL + "{0}", tbSerialNumber.Text));
            // 10 seconds converted to 10000 milliseconds, the unit WebRequest.Timeout expects.
            request.Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;
            try
            {
                var resp = request.GetResponse();
                var respStream = resp.GetResponseStream();
                if (respStream != null)
                {
                    var reader = new StreamReader(respStream);
                    var trimmedResp = reader.ReadToEnd().Trim();
                    // Only the exact body "true", after trimming whitespace, counts as valid.
                    // "True" or any other text is rejected.
                    if (trimmedResp.Equals("true"))
                        return true;

                    // A server reply other than "true" is reported as an invalid code. A missing
                    // stream or a WebException is reported as a connection failure. Exceptions of
                    // any other type are not caught here.
                    tbStatus.Text = "Ungültiger Freischalt-Code! Bitte überprüfen Sie Ihren Freischalt-Code und achten Sie bei der Eingabe auf die Bindestriche.";
                }
                else
                {
                    tbStatus.Text =
                        "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
                }
            }
            catch (WebException)
            {
                tbStatus.Text =
                    "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
            }

            return false;
        }

        private void tbSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (textbox != null)
            {
                // A key counts as valid if it is exactly 12 characters and starts with lowercase
                // "cb-", so "cb-123456789" passes and "CB-123456789" does not. The fixed code also
                // passes, in any case.
                _validKeyLength = (textbox.Text.Length == 12 && textbox.Text.StartsWith("cb-")) || textbox.Text.ToLowerInvariant().Equals("xxxx-xxx");
                BtnActivate.IsEnabled = _validKeyLength;
            }
        }

        private void BtnAbort_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void SaveLicense()
        {
            var p = AbCommons.Helper.ApplicationPathHelper.GetApplicationLocalAppDataPath(AbDefault.AbstractApplication.AppInformation) + ".cblicense";
            if (!File.Exists(p))
            {
                var sha1 = new SHA256Managed();
                var pass = sha1.ComputeHash(Encoding.ASCII.GetBytes(Environment.MachineName), 0, Encoding.ASCII.GetByteCount(Environment.MachineName)).Aggregate(string.Empty, (current, bit) => current + bit.ToString("x2"));
                File.WriteAllText(p, pass);
            }
        }
    }
}
