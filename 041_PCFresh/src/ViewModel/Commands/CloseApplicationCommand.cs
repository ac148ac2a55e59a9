using System;
using System.Windows.Input;

namespace PCFresh.ViewModel.Commands
{
    /// <summary>
    /// Closes the main window, which ends the application.
    /// </summary>
    public class CloseApplicationCommand : ICommand
    {
        public void Execute(object parameter)
        {
            App.Current.MainWindow.Close();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
