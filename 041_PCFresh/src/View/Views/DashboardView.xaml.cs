namespace PCFresh.View.Views
{
    /// <summary>
    /// Interaction logic for DashboardView.xaml
    /// </summary>
    public partial class DashboardView : PageBase
    {
        /// <summary>
        /// Only loads the XAML; the page has no code-behind logic.
        /// </summary>
        public DashboardView()
        {
            this.InitializeComponent();

        }
    }
}
