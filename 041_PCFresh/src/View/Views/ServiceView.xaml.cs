/*
 * A PageBase page whose search box shows a placeholder resource string while no search is entered.
 * Whenever the box's handlers run, they also reset the filter radio buttons to All.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PCFresh.ViewModel.ViewModels;


namespace PCFresh.View.Views
{
    /// <summary>
    /// Serviceansicht
    /// </summary>
    public partial class ServiceView : PageBase
    {
        public ServiceView() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Switches the filter to All, then empties the box only if it still shows the placeholder.
        /// </summary>
        private void ResetText(object sender, RoutedEventArgs eventArgs)
        {
            var textbox = (TextBox)sender;

            // IsChecked is a nullable bool, so this matches only an explicit false and not an
            // indeterminate null.
            if (AllFilterRadioButton.IsChecked== false)
            {
                AllFilterRadioButton.IsChecked = true;
            }

            if (textbox != null && textbox.Text.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
            {
                textbox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Restores the placeholder if the view model holds no search text, after forcing the All
        /// filter.
        /// </summary>
        private void SetText(object sender, RoutedEventArgs eventArgs)
        {
            var textbox = (TextBox)sender;

            if (AllFilterRadioButton.IsChecked == false)
            {
                AllFilterRadioButton.IsChecked = true;
            }

            if (textbox != null)
            {
                // Search state comes from ServicelistView's DataContext; any other DataContext
                // type leaves the text untouched.
                var vm = ServicelistView.DataContext as ServiceViewModel;

                if (vm != null && string.IsNullOrWhiteSpace(vm.SearchString))
                {
                    textbox.Text = Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as string;
                }
            }
        }
    }
}
