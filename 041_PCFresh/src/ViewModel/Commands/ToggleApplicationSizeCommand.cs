/*
 * Toggles the main window between maximized and normal, and can always run.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PCFresh.ViewModel.Commands
{
    public class ToggleApplicationSizeCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // Only Maximized goes to Normal; Normal and Minimized both go to Maximized.
            App.Current.MainWindow.WindowState = App.Current.MainWindow.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
