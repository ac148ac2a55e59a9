/*
 * Code-behind for the drive list control, where each button's DataContext is expected to be a
 * DiskDrive. Both click handlers climb the visual tree to the hosting Window and cast it to
 * MainWindow, whose DataContext must be a MainViewModel. They then call InvokeViewChanged with a
 * target view and that drive as specifiedModel. One handler targets View.Autorun and the other
 * View.SMARTdata.
 */
using TelriTec.Models.Hardware;
using PCFresh.View.Windows;
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Controls.SystemInformation
{
    /// <summary>
    /// Interaktionslogik für DriveInformationControl.xaml
    /// </summary>
    public partial class DriveInformationControl : UserControl
    {
        public DriveInformationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Traverse visualTree for view
        /// </summary>
        public T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Recursion walks up one visual parent per call and returns the first ancestor of type
            // T, or null at the root.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return default(T);

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }

        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            // If the control is not in a window yet, FindParent returns null and the DataContext
            // access below throws. A window that is not a MainWindow throws InvalidCastException.
            var mainWindow = FindParent<Window>(this);
            PCFresh.ViewModel.ViewModels.View v = PCFresh.ViewModel.ViewModels.View.Autorun;
            // The as-cast yields null when the button's DataContext is not a DiskDrive, and that
            // null is passed on as specifiedModel.
            DiskDrive model = ((Button)sender).DataContext as DiskDrive;
            ((MainViewModel)((MainWindow)mainWindow).DataContext).InvokeViewChanged(v, specifiedModel: model);

        }

        private void GoToSMARTdataView(object sender, RoutedEventArgs e)
        {
            var mainWindow = FindParent<Window>(this);
            PCFresh.ViewModel.ViewModels.View v = PCFresh.ViewModel.ViewModels.View.SMARTdata;
            DiskDrive model = ((Button)sender).DataContext as DiskDrive;
            ((MainViewModel)((MainWindow)mainWindow).DataContext).InvokeViewChanged(v, specifiedModel: model);

        }
    }
}
