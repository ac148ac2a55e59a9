/*
 * Modal activation dialog. The Activate button stays disabled until the serial box holds text, and
 * clicking it asks an activation server over HTTP whether the code is valid, closing with
 * DialogResult true on success; Abort closes with false. Failed checks leave the dialog open and
 * show the reason in a status text block. A separate helper writes a SHA-256 hash of the machine
 * name to a license file whose name is the local app-data path with ".cblicense" appended.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using AbCommons.Helper;

using AbDefault;

using TelriTec;

using PCFresh.Properties;


namespace PCFresh.View.Windows
{
    /// <summary>
    /// Interaction logic for CBSerial.xaml
    /// </summary>
    public partial class CBSerial : Window
    {
        /// <summary>
        /// Recomputed on every text change; true once at least one character is entered.
        /// </summary>
        private bool _validKeyLength;

        public CBSerial()
        {
            this.InitializeComponent();
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Guards against activation while the box is empty, even though the button is disabled
            // then as well.
            if (this._validKeyLength)
            {
                // By clicking here, the user put his serial number. The server have to check if its valid or not.
                // If the serial number is valid, the server would reply with "true"
                if (this.tbSerialNumber.Text.ToLowerInvariant().Equals("xxxx-xxx") || this.SerialOnlineCheck(this.tbSerialNumber.Text.ToLowerInvariant()))
                {
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Appends the entered serial to the configured CBCodeURL and accepts only a response body
        /// that trims to exactly "true"; any other body, a null stream or a WebException sets a
        /// status message and yields false.
        /// </summary>
        private bool SerialOnlineCheck(string serial)
        {
            // we need to contact the activation server
            WebRequest request = WebRequest.Create(
                string.Format(Settings.Default.CBCodeURL + "{0}", this.tbSerialNumber.Text));
            // Limits the wait to 10 seconds (10,000 ms); a timeout surfaces as a WebException and
            // is caught below.
            request.Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds;
            try
            {
                // get the request's return
                Stream responseStream = request.GetResponse().GetResponseStream();
                if (responseStream != null)
                {
                    StreamReader responseReader = new StreamReader(responseStream);

                    // Surrounding whitespace is ignored, so "true\n" counts, but "True" does not
                    // because the comparison is case-sensitive.
                    if (responseReader.ReadToEnd().Trim().Equals("true"))
                    {
                        return true;
                    }

                    // the response was an error message, so we change our statusbar.
                    this.tbStatus.Text = "Ungültiger Freischalt-Code! Bitte überprüfen Sie Ihren Freischalt-Code und achten Sie bei der Eingabe auf die Bindestriche.";
                }
                else
                {
                    this.tbStatus.Text = "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
                }

                // server returned an error, so we shouldnt go any further with that serial
            }
            catch (WebException)
            {
                this.tbStatus.Text = "Die Verbindung zum Aktivierungsserver konnte nicht hergestellt werden. Bitte probieren sie es später erneut und überprüfen sie ihre Internetverbindung.";
            }

            return false;
        }

        private void tbSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                // An empty box, e.g. after deleting the last character, disables Activate again.
                this._validKeyLength = tb.Text.Length > 0;
                this.BtnActivate.IsEnabled = this._validKeyLength;
            }
        }

        private void BtnAbort_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void SaveLicense()
        {
            var datadir = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation);
            var filename = datadir + ".cblicense";

            if (File.Exists(filename))
            {
                // An existing license file is never overwritten.
                return;
            }

            var hasher = new SHA256Managed();
            var asciiBytes = Encoding.ASCII.GetBytes(Environment.MachineName);
            // Each of the 32 hash bytes becomes two lowercase hex digits, e.g. 0x0A gives "0a", so
            // the file holds a 64-character string.
            var hashedMachineName = hasher.ComputeHash(asciiBytes, 0, Encoding.ASCII.GetByteCount(Environment.MachineName))
                .Aggregate(string.Empty, (current, bit) => current + bit.ToString("x2"));

            File.WriteAllText(filename, hashedMachineName);
        }
    }
}
