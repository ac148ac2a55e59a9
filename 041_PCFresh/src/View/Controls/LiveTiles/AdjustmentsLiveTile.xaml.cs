using PCFresh.View.Windows;
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PCFresh.View.Controls.LiveTiles
{
    /// <summary>
    /// Interaktionslogik für AdjustmentsLiveTile.xaml
    /// </summary>
    public partial class AdjustmentsLiveTile : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout.
        /// </summary>
        public AdjustmentsLiveTile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Traverse visualTree for view
        /// </summary>
        public T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Walks up the visual tree recursively and returns the nearest ancestor of type T, or
            // null at the root.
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

        /// <summary>
        /// Switches the main window to the adjustments page. The casts assume the tile sits inside
        /// a MainWindow whose DataContext is a MainViewModel.
        /// </summary>
        private void GotoDestination(object sender, RoutedEventArgs e)
        {
            var mainWindow = FindParent<Window>(this);
            PCFresh.ViewModel.ViewModels.View v = PCFresh.ViewModel.ViewModels.View.Adjustments;
            ((MainViewModel)((MainWindow)mainWindow).DataContext).InvokeViewChanged(v);
        }
    }
}
