/*
 * Shows how long the licence has left and opens the buy link on click. The expiry text is built
 * from the shared settings' ExpiresInDays and rebuilt whenever that value or the language changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Artefact.Animation;
using AbCommons.Helper;
using SyncManager.ViewModel;

namespace SyncManager.View.Views
{
    public partial class BuyView
    {
        private const string ExpireExpiresIndays = "ExpireExpiresIndays";
        private const string ExpireExpiresToday = "ExpireExpiresToday";
        private const string ExpireExpiresTomorow = "ExpireExpiresTomorow";

        public BuyView()
        {
            InitializeComponent();

            // Outside the designer only: the settings singleton is not reached in design mode.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }


            this.RegisterName("Self", this);

            UpdateExpiresRun();
            // Subscribes to the singleton's settings, so the handler stays attached for the life
            // of those settings.
            MainViewModel.Instance.Settings.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only language and expiry changes affect the text, so other property changes are
            // ignored.
            if (propertyChangedEventArgs.PropertyName != "LanguageChanged" && propertyChangedEventArgs.PropertyName != "ExpiresInDays")
                return;

            UpdateExpiresRun();
        }

        private void UpdateExpiresRun()
        {
            var text = "";
            int days = MainViewModel.Instance.Settings.ExpiresInDays;
            // For example, 5 days gives the in-days text with "{0}" replaced by "5". A negative
            // value matches no branch and leaves the text empty.
            if (days > 1)
            {
                text = GetString(ExpireExpiresIndays);
                text = text.Replace("{0}", days.ToString(CultureInfo.InvariantCulture));
            }
            else if (days == 1)
            {
                text = GetString(ExpireExpiresTomorow);
            }
            else if (days == 0)
            {
                text = GetString(ExpireExpiresToday);
            }

            ExpiresRun.Text = text;
        }

        private string GetString(string resource)
        {
            string s = "";
            try
            {
                // string.Concat turns the found resource object into text. A missing resource
                // throws, the exception is swallowed, and the empty string is returned.
                s = string.Concat(System.Windows.Application.Current.FindResource(resource));
            }
            catch (Exception)
            {
            }
            return s;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            InternetHelper.OpenUrl((string)FindResource("LocalizedInformation.BuyLink"));
        }
    }
}
