using System.Windows;

namespace TTBackgroundGuard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only creates the empty window.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
