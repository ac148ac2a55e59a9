using System.Windows;
using System.Windows.Input;
using AntiBrowserSpyLibrary.Utils;
using BrowserMask.View;

namespace BrowserMask.ViewModel
{
    /// <summary>
    /// The main window's and tray icon's commands: show the window, hide it, end the program.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        public MainWindowViewModel()
        {
            ShowCommand = new RelayCommand(o => MainWindow.Instance.ShowWindow(MainWindow.Instance.GetSelectedWindows()));
            CloseCommand = new RelayCommand(o => MainWindow.Instance.CloseWindow());
            ExitCommand = new RelayCommand(o => Application.Current.Shutdown());
        }

        public ICommand ShowCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand ExitCommand { get; }
    }
}
