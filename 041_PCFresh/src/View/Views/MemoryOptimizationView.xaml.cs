using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PCFresh.ViewModel.ViewModels;
using PCFresh.View.Windows;
using System.Windows.Media.Effects;
using TelriTec.Models.Hardware;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Speicheroptimierungsansicht
    /// </summary>
    public partial class MemoryOptimizationView : PageBase
    {
        /// <summary>
        /// Builds the page from its XAML without setting a DataContext.
        /// </summary>
        public MemoryOptimizationView() : base()
        {
            InitializeComponent();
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
            // Returns the nearest matching ancestor, so nested windows or controls of type T
            // closer to the child win.
            if (parent != null) return parent;
            // Depth grows with the tree height. The recursion ends at the root, where GetParent
            // returns null.
            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Destination Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            // Goes up the visual tree to the hosting window. If the page is not attached, this is
            // null and the MainWindow cast fails.
            Window mainWindow = FindParent<Window>(this);
            // This page always sends the user to MiniTools.
            ViewModel.ViewModels.View nextView = ViewModel.ViewModels.View.MiniTools;
            ((MainViewModel)(((MainWindow)mainWindow).DataContext)).InvokeViewChanged(nextView);
        }
    }
}
