/*
 * Switches the main window between maximized and normal: a maximized window becomes normal, and
 * any other state, minimized included, becomes maximized.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Backup.ViewModel.commands
{
    public class ToggleApplicationSizeCommand : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
