/*
 * Code-behind for the autorun list page that treats a localized resource string as placeholder
 * text in a search box. The placeholder is cleared when the box is entered and restored when the
 * search is left empty. Both text handlers also switch the filter back to the All radio button,
 * and GotoDestination asks the main view model for the autorun creation page.
 */
using PCFresh.View.Windows;
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Views
{
    using View = PCFresh.ViewModel.ViewModels.View;

    /// <summary>
    /// Interaction logic for AutorunView.xaml
    /// </summary>
    public partial class AutorunView : PageBase
    {
        public AutorunView()
        {
            this.InitializeComponent();

        }

        private void ResetText(object sender, RoutedEventArgs eventArgs)
        {
            TextBox textBox = (TextBox) sender;
            // Any search starts from the unfiltered list, so the All filter is forced on before
            // the text is touched.
            if (AllFilterRadioButton.IsChecked == false)
            {
                AllFilterRadioButton.IsChecked = true;
            }
            // The box is cleared only while it shows the placeholder, so text the user typed
            // survives re-entry.
            if (textBox != null && textBox.Text.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
            {
                textBox.Text = string.Empty;
            }
        }
       

        private void SetText(object sender, RoutedEventArgs eventArgs)
        {
            TextBox textBox = (TextBox)sender;
            if (AllFilterRadioButton.IsChecked == false)
            {
                AllFilterRadioButton.IsChecked = true;
            }
            if (textBox != null)
            {
                AutorunViewModel viewModel = AutostartView.DataContext as AutorunViewModel;
                // The placeholder comes back only when the view model's SearchString is null or
                // whitespace; a real search term stays visible.
                if (viewModel != null && string.IsNullOrWhiteSpace(viewModel.SearchString))
                {
                    textBox.Text = Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as string;
                }
            }
        }

        public T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            return FindParent<T>(parentObject);
        }
        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            Window w = FindParent<Window>(this);
            // MainWindow maps AutorunCreate to an AutorunBackView page.
            View view = View.AutorunCreate;
            ((MainViewModel)((MainWindow)w).DataContext).InvokeViewChanged(view, false, null);
        }
    }
}
