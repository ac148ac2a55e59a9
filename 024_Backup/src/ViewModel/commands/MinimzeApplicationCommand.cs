/*
 * Minimizes the application's main window. CanExecute is false while the main window is already
 * minimized.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Backup.ViewModel.commands
{
    public class MinimzeApplicationCommand : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        public bool CanExecute(object parameter)
        {
            return Application.Current.MainWindow.WindowState != WindowState.Minimized;
        }

        public event EventHandler CanExecuteChanged;
    }
}
