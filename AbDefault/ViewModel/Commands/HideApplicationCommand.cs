using System;
using System.Windows;
using System.Windows.Input;

namespace AbDefault.ViewModel.Commands
{
    /// <summary>
    /// Hides the main window; the program goes on running (in the tray).
    /// </summary>
    public class HideApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => Application.Current.MainWindow.Hide();
    }
}
