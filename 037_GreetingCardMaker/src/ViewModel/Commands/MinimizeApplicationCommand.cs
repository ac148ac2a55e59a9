using System;
using System.Windows;
using System.Windows.Input;

namespace GreetingCardMaker.ViewModel.Commands
{
    /// <summary>
    /// Minimizes the main window; Application.Current.MainWindow must already be set.
    /// </summary>
    public class MinimizeApplicationCommand : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
            // Raised after the state change so bound controls re-query CanExecute and disable.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return Application.Current.MainWindow.WindowState != WindowState.Minimized;
        }

        public event EventHandler CanExecuteChanged;
    }
}
