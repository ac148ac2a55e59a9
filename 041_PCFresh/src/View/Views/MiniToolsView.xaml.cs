/*
 * A PageBase page that creates its own MiniToolsViewModel and passes it the container's measured
 * size once layout is done.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Views
{
    public partial class MiniToolsView : PageBase
    {
        public MiniToolsView() : base()
        {
            // Set before InitializeComponent so that bindings built from the markup resolve
            // against this view model straight away.
            DataContext = new MiniToolsViewModel(); 
            InitializeComponent();
            // ActualWidth and ActualHeight stay 0 until layout, so the size is read in Loaded and
            // truncated to int.
            Loaded += (a, b) =>
            {
                ((MiniToolsViewModel)DataContext).SetSize((int)minitoolcontainer.ActualWidth, (int)minitoolcontainer.ActualHeight);
            };
        }
    }
}
