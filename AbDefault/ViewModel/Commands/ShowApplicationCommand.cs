using System;
using System.Windows;
using System.Windows.Input;

namespace AbDefault.ViewModel.Commands
{
    /// <summary>
    /// Brings the main window back (from the tray or the taskbar) and activates it.
    /// </summary>
    public class ShowApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            Window window = Application.Current.MainWindow;
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }
    }
}
