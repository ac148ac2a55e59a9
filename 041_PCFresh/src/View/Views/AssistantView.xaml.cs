using PCFresh.View.Windows;
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Media;

namespace PCFresh.View.Views
{
    using View = PCFresh.ViewModel.ViewModels.View;

    /// <summary>
    /// Interaction logic for AssistantView.xaml
    /// </summary>
    public partial class AssistantView : PageBase
    {
        public AssistantView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T. It returns null
        /// when the root is reached without a match. The child itself is never tested.
        /// </summary>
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
            // Goes to MiniTools in non-fullscreen layout with no parameter. The page must be
            // hosted in a MainWindow for the cast to work.
            Window w = FindParent<Window>(this);
            View view = View.MiniTools;
            ((MainViewModel)((MainWindow)w).DataContext).InvokeViewChanged(view, false, null);
        }
    }
}
