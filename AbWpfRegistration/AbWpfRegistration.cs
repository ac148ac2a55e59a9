using System.Windows;
using System.Windows.Controls;
using AbFlexTrans;
using AbSettingsKeeper;

namespace AbWpfRegistration
{
    /// <summary>
    /// The registration a program asks for before it runs: the registration service is asked for the e-mail address
    /// kept in the program's settings, and when it has no registration the dialog asks the user to register.
    /// </summary>
    public class AbWpfRegistration
    {
        private const string EmailKey = "RegistrationEmail";

        /// <summary>
        /// True when the installation is registered, at once or through the dialog; false when the user cancels.
        /// </summary>
        public static bool ShowRegistrationDialogIfNecessary(LanguageInfo language, SettingsKeeper settingsKeeper, string affiliate, string productName)
        {
            var service = new RegistrationService();
            string email = settingsKeeper.GetValue(EmailKey, "");
            if (email.Length > 0 && service.IsRegistered(email, productName))
            {
                return true;
            }

            var dialog = new RegistrationDialog(language, service, email, affiliate, productName);
            bool registered = dialog.ShowDialog() == true;
            settingsKeeper.SetEntry(EmailKey, dialog.Email);
            return registered;
        }
    }

    /// <summary>
    /// Asks for the e-mail address and registers it with the service; closes with true once the service has
    /// registered it.
    /// </summary>
    internal class RegistrationDialog : Window
    {
        private readonly TextBox _email;

        public RegistrationDialog(LanguageInfo language, RegistrationService service, string email, string affiliate, string productName)
        {
            Title = productName + " - " + Text(language, "registration.title");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            var panel = new StackPanel { Margin = new Thickness(20), Width = 360 };
            panel.Children.Add(new TextBlock { Text = Text(language, "registration.text"), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = Text(language, "registration.email"), Margin = new Thickness(0, 10, 0, 0) });
            _email = new TextBox { Text = email };
            panel.Children.Add(_email);
            var message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 0) };
            panel.Children.Add(message);

            var register = new Button { Content = Text(language, "registration.register"), IsDefault = true, Margin = new Thickness(0, 10, 10, 0) };
            register.Click += (sender, e) =>
            {
                if (service.Register(_email.Text.Trim(), affiliate, productName))
                {
                    DialogResult = true;
                }
                else
                {
                    message.Text = Text(language, "registration.failed");
                }
            };
            var cancel = new Button { Content = Text(language, "registration.cancel"), IsCancel = true, Margin = new Thickness(0, 10, 0, 0) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(register);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public string Email
        {
            get { return _email.Text.Trim(); }
        }

        private static string Text(LanguageInfo language, string key)
        {
            return language == null ? key : language.GetEntry(key);
        }
    }
}
