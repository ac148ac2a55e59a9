using System.Windows.Controls;

namespace PCFresh.View.Views
{
    /// <summary>
    /// Interaction logic for BackupView.xaml
    /// </summary>
    public partial class BackupView : PageBase
    {
        /// <summary>
        /// Only loads the XAML; the page has no code-behind logic.
        /// </summary>
        public BackupView()
        {
            this.InitializeComponent();
        }
    }
}
