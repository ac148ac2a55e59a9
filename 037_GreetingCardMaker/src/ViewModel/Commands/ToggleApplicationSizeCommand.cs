using System;
using System.Windows;
using System.Windows.Input;

namespace GreetingCardMaker.ViewModel.Commands
{
    /// <summary>
    /// Only a maximized window returns to normal. A normal or minimized window becomes maximized.
    /// </summary>
    public class ToggleApplicationSizeCommand : ICommand
    {
        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
