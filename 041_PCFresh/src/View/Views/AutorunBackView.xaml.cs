/*
 * Code-behind for a page that returns the main window to the Autorun view, either directly or
 * after running its AutorunCreationViewModel's create command. It finds the hosting MainWindow by
 * walking up the visual tree.
 */
using System.Windows;
using System.Windows.Media;
using PCFresh.View.Windows;
using PCFresh.ViewModel.ViewModels;

namespace PCFresh.View.Views
{
    using View = PCFresh.ViewModel.ViewModels.View;

    /// <summary>
    /// Interaction logic for AutorunBackView.xaml
    /// </summary>
    public partial class AutorunBackView : PageBase
    {
        public AutorunBackView()
        {
            this.InitializeComponent();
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
            // Recursion climbs one visual parent per call and returns the nearest ancestor of type
            // T, or null once the root is passed.
            return FindParent<T>(parentObject);
        }

        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            Window w = FindParent<Window>(this);
            View view = View.Autorun;
            ((MainViewModel)((MainWindow)w).DataContext).InvokeViewChanged(view, false, null);
        }


        private void CreateEntryAndLeave(object sender, RoutedEventArgs e)
        {
            (this.DataContext as AutorunCreationViewModel).CreateEntryCommand.Execute(null);
            // The command runs first, against this page's DataContext, before navigation swaps in
            // a new Autorun page.
            GotoDestination(sender, e);
        }
    }
}
