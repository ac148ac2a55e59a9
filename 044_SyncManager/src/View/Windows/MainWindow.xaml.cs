namespace SyncManager.View.Windows
{
    /// <summary>
    /// The program's main window: the buy banner above the home and settings views.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
