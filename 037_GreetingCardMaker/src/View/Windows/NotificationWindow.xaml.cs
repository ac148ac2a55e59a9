/*
 * Popup that shows a card's link and offers ways to pass it on: open or copy the link, build share
 * URLs for Facebook, Messenger and Twitter, copy the rendered card image, or save an e-mail with
 * the local image attached as an .eml file and open it. The mail and share panels swap through
 * storyboards looked up by key in the window's resources, and any lookup that finds nothing is
 * skipped. An invalid e-mail address shows an error panel that a two-second timer hides again.
 * Handlers close the window through the static Handle, the most recently constructed instance.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AbDefault;
using GreetingCardMaker.Utils;
using GreetingCardMaker.ViewModel.ViewModels;

namespace GreetingCardMaker.View.Windows
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow
    {
        /// <summary>
        /// _ImageUri is the link placed into the share URLs, and _ImageLocalTempPath is the file
        /// attached to the e-mail; a null path means no mail is saved.
        /// </summary>
        private string _ImageUri;
        private string _ImageLocalTempPath;
        /// <summary>
        /// Hides the error panel two seconds after an invalid e-mail entry, and is stopped again in
        /// its own Tick handler.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        public static NotificationWindow Handle { get; set; }


        private readonly string _obbebexUrl = "http://www.card-share.example";

        public NotificationWindow(string imageUri, string path)
        {
            Handle = this;
            InitializeComponent();
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 2);

            // The text block holds the link that the open and copy handlers read back.
            NotificationUriTextBlock.Text = imageUri;
            _ImageUri = imageUri;
            _ImageLocalTempPath = path;
        }

        private void OnCloseNotificationWindow(object sender, RoutedEventArgs e)
        {
            try
            {
                Handle.Close();

            }
            catch (Exception)
            {
            }
        }

        private void OnOpenUrl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // An empty link skips opening, but the window still closes, and it also closes
                // when Process.Start throws.
                if (!string.IsNullOrEmpty(NotificationUriTextBlock.Text))
                {
                    Process.Start(NotificationUriTextBlock.Text);
                }
                Handle.Close();
            }
            catch (Exception e1)
            {
                Handle.Close();
            }
        }

        private void CopyUrl_OnClick(object sender, RoutedEventArgs e)
        {

            string text = null;
            try
            {
                // The clipboard is changed only for a non-empty link; clipboard exceptions are
                // caught and ignored, and the window stays open.
                if (!string.IsNullOrEmpty(NotificationUriTextBlock.Text))
                {
                    text = NotificationUriTextBlock.Text;
                }

                if (text != null)
                {
                    Clipboard.Clear();
                    Clipboard.SetText(text);

                }
            }
            catch (ExternalException exception)
            {
            }
            catch (ThreadStateException threadStateException)
            {

            }
            catch (ArgumentNullException argumentNullException)
            {

            }
        }

        /// <summary>
        /// {0} takes the card link and {1} takes _obbebexUrl as the redirect target.
        /// </summary>
        private const string TargetURLFacebok = "https://www.facebook.com/dialog/share?" +
                                                "app_id=YOUR_FACEBOOK_APP_ID" +
                                                "&display=page" +
                                                "&href={0}" +
                                                "&redirect_uri={1}";

        private void FaceBookMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var a = string.Format(string.Format(TargetURLFacebok, _ImageUri, _obbebexUrl));
                // Close is reached only when Process.Start succeeds; on failure the message is
                // logged and the window stays open.
                Process.Start(a);
                Handle.Close();
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error(exception.Message);
            }
        }

        private void TwitterMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Twitter URL carries the link as the status text, and as in the other share
                // handlers the window closes only on success.
                const string targetUrl = "http://twitter.com/?status={0}";
                Process.Start(string.Format(targetUrl, _ImageUri));
                Handle.Close();
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error(exception.Message);
            }
        }

        private void MailMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mail slides in the mail panel and hides the share panel; BackButton_Click runs the
            // reverse pair.
            var showmail = Resources["sbShowMailStackPanel"] as Storyboard;
            if (showmail != null) showmail.Begin(MailPanel);
            var sharethemail = Resources["sbHideShareStackPanel"] as Storyboard;
            if (sharethemail != null) sharethemail.Begin(SharePanel);
        }

        private const string TargetURLMessenger = "https://www.facebook.com/dialog/send?" +
                                                  "app_id=YOUR_FACEBOOK_APP_ID" +
                                                  "&link={0}" +
                                                  "&redirect_uri={1}";

        private void MessengerMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same two placeholders as the Facebook share dialog: the card link, then the
                // fixed redirect URL.
                var a = string.Format(string.Format(TargetURLMessenger, _ImageUri, _obbebexUrl));
                Process.Start(a);
                Handle.Close();
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error(exception.Message);
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            var hidemail = Resources["sbHideMailStackPanel"] as Storyboard;
            if (hidemail != null) hidemail.Begin(MailPanel);
            var showthemail = Resources["sbShowShareStackPanel"] as Storyboard;
            if (showthemail != null) showthemail.Begin(SharePanel);
        }

        public static bool emailIsValid(string email)
        {
            const string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            if (!System.Text.RegularExpressions.Regex.IsMatch(email, pattern)) return false;
            return (System.Text.RegularExpressions.Regex.Replace(email, pattern, String.Empty).Length == 0);
        }

        private void OpenMailClient_OnClick(object sender, RoutedEventArgs e)
        {
            // The typed address is both checked here and used as the message's From address.
            if (emailIsValid(NameTextBox.Text))
            {
                try
                {
                    var mail = new MailMessage
                    {
                        From = new MailAddress(NameTextBox.Text),
                        Subject = "Made With HappyCard",
                        IsBodyHtml = true,
                        Body =
                            "<span style='font-size: 12pt; color: red;'>Made with HappyCard</span>",
                    };
                    // Fixed path inside the folder that MainWindow empties at startup.
                    var myfiles = @"C:\HappyCard\mymessage.eml";
                    // Without a local image file nothing is saved or opened, and the mail panel
                    // stays as it is.
                    if (_ImageLocalTempPath != null)
                    {
                        mail.Attachments.Add(new Attachment(_ImageLocalTempPath));
                        MailUtility.Save(mail, myfiles, true);
                        Process.Start(new ProcessStartInfo(myfiles)
                        {
                            WindowStyle = ProcessWindowStyle.Minimized
                        });
                        Handle.Close();
                        SharePanel.Visibility = Visibility.Visible;
                        MailPanel.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception exception)
                {
                    throw;
                }
            }
            else
            {
                var showError = Resources["sbShowErrorStackPanel"] as Storyboard;
                if (showError != null) showError.Begin(ErrorPanel);
                // Starts the two-second timer; its Tick hides the error panel and disables the
                // timer, so it fires once.
                dispatcherTimer.Start();
            }
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var hideError = Resources["sbHideErrorStackPanel"] as Storyboard;
            if (hideError != null) hideError.Begin(ErrorPanel);
            dispatcherTimer.IsEnabled = false;
        }


        private void Copytoclip_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The bitmap comes from a new EditorWindowViewModel instance and is the image that
                // SetImage places on the clipboard.
                var service = new EditorWindowViewModel();
                var bitmap = service.GetBitmapSourceFromCanvasElements();
                service.BitmapFromBitmapSource(bitmap);
                Clipboard.SetImage(bitmap);
            }
            catch (ExternalException exception)
            {
                // Specific clipboard failures are caught before the general Exception so each gets
                // its own log message, and none propagate.
                AbstractApplication.Log.Error("Clipboard used by another process! " + exception);
            }
            catch (ThreadStateException threadStateException)
            {
                AbstractApplication.Log.Error("Current thread isn't stathread! " + threadStateException);
            }
            catch (ArgumentNullException argumentNullException)
            {
                AbstractApplication.Log.Error("Image is null! " + argumentNullException);
            }
            catch (Exception exception)
            {
                AbstractApplication.Log.Error("Error copying image to clipboard! " + exception);
            }
        }
    }
}
