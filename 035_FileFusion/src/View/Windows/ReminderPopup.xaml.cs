using System.Windows;
using FileFusion.Helper;

namespace FileFusion.View.Windows
{
    /// <summary>
    /// The popup the reminder task opens: how much space FileFusion can save, and a button that opens the program.
    /// </summary>
    public partial class ReminderPopup : Window
    {
        public ReminderPopup()
        {
            InitializeComponent();
        }

        private void Open(object sender, RoutedEventArgs e)
        {
            CommandHelper.ShowApplication.Execute(null);
            Close();
        }

        private void Dismiss(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
