/*
 * Opens a BootDiscViewer window modally; Execute blocks until the window closes, and the command
 * can always run.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Backup.View.Windows;

namespace Backup.ViewModel.commands
{
    public class OpenEmergencyCommand : ICommand
    {
        public void Execute(object parameter)
        {
            var emergencyWindow = new BootDiscViewer();
            emergencyWindow.ShowDialog();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
