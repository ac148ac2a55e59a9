namespace MyKeyFinder2.View.Windows
{
    /// <summary>
    /// The program's main window, opened by the App once the program is registered.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
