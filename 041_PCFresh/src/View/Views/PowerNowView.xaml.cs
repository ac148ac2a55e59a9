/*
 * A PageBase page bound to the shared PowerNowViewModel.Instance, so every instance of this page
 * shows the same state.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;


namespace PCFresh.View.Views
{
    public partial class PowerNowView : PageBase
    {
        public PowerNowView() : base()
        {
            DataContext = PowerNowViewModel.Instance;
            InitializeComponent();
        }
    }
}
