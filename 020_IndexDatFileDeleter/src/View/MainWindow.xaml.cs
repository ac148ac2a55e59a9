using System.ComponentModel;
using System.Windows;

// ReSharper disable once CheckNamespace
namespace IndexDatFileDeleter.View
{
    /// <summary>
    /// The MainWindow.xaml accesses this class.
    /// </summary>
    public partial class MainWindow
    {
        public static MainWindow Handle { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The view model is only built at run time, so the designer can render the window
            // without constructing it.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                DataContext = new ViewModel.MainWindowViewModel(this);
            }
        }
    }
}
