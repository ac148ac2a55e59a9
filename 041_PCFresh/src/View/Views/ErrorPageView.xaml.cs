/*
 * A PageBase page with no logic beyond loading its markup in the constructor.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;


namespace PCFresh.View.Views
{
    public partial class ErrorPageView : PageBase
    {
        public ErrorPageView() : base()
        {
            InitializeComponent();
        }
    }
}
