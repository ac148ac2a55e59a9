/*
 * A PageBase page whose constructor only loads the component's markup through InitializeComponent.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Views
{
    public partial class DiskSpaceConsumptionView : PageBase
    {
        public DiskSpaceConsumptionView() : base()
        {
            InitializeComponent();
        }
    }
}
