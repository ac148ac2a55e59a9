using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelriTec.Models.Hardware;
using PCFresh.View.Windows;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Anagebe der Systeminformationen, wie zB CPU(n) und RAM
    /// </summary>
    public partial class SystemInformationView : PageBase
    {

        /// <summary>
        /// Builds the page from its XAML without setting a DataContext.
        /// </summary>
        public SystemInformationView() : base()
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
            // Returns the first matching ancestor, walking upward one level per call.
            if (parent != null) return parent;
            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Destination Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            // Needs a MainWindow ancestor; if the page is detached, the cast throws.
            Window mainWindow = FindParent<Window>(this);
            // This page also navigates to MiniTools.
            ViewModel.ViewModels.View nextView = ViewModel.ViewModels.View.MiniTools;
            ((MainViewModel)(((MainWindow)mainWindow).DataContext)).InvokeViewChanged(nextView);
        }
    }
}
