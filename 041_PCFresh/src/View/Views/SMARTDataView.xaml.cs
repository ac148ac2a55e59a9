using TelriTec.Models.Hardware;
using PCFresh.ViewModel.ViewModels;
using PCFresh.ViewModel.ViewModels.Controls.SystemInformationViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MScroll = System.Windows.Controls.ScrollViewer;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Smart Data View
    /// </summary>
    public partial class SMARTDataView : PageBase
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="drive"></param>
        public SMARTDataView(DiskDrive drive) : base()
        {
            // Each page holds a view model for the one drive passed in. The view model is set
            // before InitializeComponent so bindings resolve against it.
            DataContext = new SMARTdataViewModel(drive);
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
            // Finds the nearest ancestor of type T, or null at the root of the visual tree.
            if (parent != null) return parent;
            return FindParent<T>(parentObject);
        }
        /// <summary>
        /// Destination Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GotoDestination(object sender, RoutedEventArgs e) {
            // This throws if the page is not hosted in a MainWindow, because FindParent gives null
            // or the cast fails.
            Window mainWindow = FindParent<Window>(this);
            // Going back from the drive data leads to the system information page, not to
            // MiniTools.
            ViewModel.ViewModels.View nextView = ViewModel.ViewModels.View.SystemInformation;
            ((MainViewModel)(((Windows.MainWindow)mainWindow).DataContext)).InvokeViewChanged(nextView);
        }
    }
}
