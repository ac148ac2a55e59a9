using System.Windows;
using IndexDatFileDeleter.View;

namespace IndexDatFileDeleter
{
    /// <summary>
    /// Starts the program with its main window.
    /// </summary>
    public partial class App
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }
    }
}
