using System.Windows.Controls;
using PCFresh.ViewModel.ViewModels;

namespace PCFresh.View.Controls.Titlebar
{
    /// <summary>
    /// The main window's title bar: the page title and the window buttons.
    /// </summary>
    public partial class TitlebarControl : UserControl
    {
        private readonly TitlebarViewModel viewModel = new TitlebarViewModel();

        public TitlebarControl()
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        public void changeTitle(string title)
        {
            viewModel.Title = title;
        }
    }
}
