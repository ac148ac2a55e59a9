/*
 * A PageBase page whose code-behind only loads its markup when constructed.
 */
using PCFresh.ViewModel.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PCFresh.View.Views
{
    public partial class ExplorerNavigationEditorView : PageBase
    {
        public ExplorerNavigationEditorView() : base()
        {
            InitializeComponent();
        }
    }
}
