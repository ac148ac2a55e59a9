/*
 * A PageBase settings page whose code-behind only loads its markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using PCFresh.ViewModel.ViewModels;


namespace PCFresh.View.Views
{
    /// <summary>
    /// Einstellungsansicht
    /// </summary>
    public partial class SettingsView : PageBase
    {
        public SettingsView() : base()
        {
            InitializeComponent();
        }
    }
}
