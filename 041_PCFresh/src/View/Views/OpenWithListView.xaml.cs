/*
 * A PageBase page with a search text box that shows a placeholder resource string while no search
 * is entered. It also navigates the main window to the MiniTools view. To do that, it walks up the
 * visual tree to the hosting Window and calls InvokeViewChanged on that window's MainViewModel.
 */
using PCFresh.ViewModel.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PCFresh.View.Views
{
    public partial class OpenWithListView : PageBase
    {
        public OpenWithListView() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empties the box only if it still shows the placeholder, so text the user has typed is
        /// kept.
        /// </summary>
        private void ResetText(object sender, RoutedEventArgs eventArgs)
        {

            var textbox = (TextBox)sender;
            // Compares against the same resource key that SetText writes, so the two handlers stay
            // paired.
            if (textbox != null && textbox.Text.Equals(Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox")))
            {
                textbox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Puts the placeholder back only when the view model's SearchString is null, empty or
        /// whitespace.
        /// </summary>
        private void SetText(object sender, RoutedEventArgs eventArgs)
        {
            var textbox = (TextBox)sender;
            if (textbox != null)
            {
                // Reads the search state from OWView's DataContext; if that is not an
                // OpenWithViewModel, vm is null and the text stays as it is.
                var vm = OWView.DataContext as OpenWithViewModel;
                if (vm != null && string.IsNullOrWhiteSpace(vm.SearchString))
                {
                    textbox.Text = Application.Current.FindResource("PCFresh.ServiceView.Sorting.SearchStringInTextBox") as string;
                }
            }
        }
        /// <summary>
        /// Sucht rekursiv ein elternelement
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="child"></param>
        /// <returns></returns>
        public T FindParent<T>(DependencyObject child) where T : DependencyObject {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // Returns the nearest ancestor of type T, skipping ancestors of other types.
            if (parent != null) return parent;
            // Recurses one level up; it returns null once GetParent reaches the root.
            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Destination Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            // Finds the Window hosting this page, whose DataContext is expected to be the
            // MainViewModel.
            Window mainWindow = FindParent<Window>(this);
            ViewModel.ViewModels.View nextView = ViewModel.ViewModels.View.MiniTools;
            ((MainViewModel)(((Windows.MainWindow)mainWindow).DataContext)).InvokeViewChanged(nextView);
        }
    }
}
