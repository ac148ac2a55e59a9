/*
 * Shows a new SettingsView modally each time it runs, blocking until it closes. The command is
 * always executable.
 */
using System;
using System.Windows.Input;
using Backup.View.Windows;

namespace Backup.ViewModel.commands
{
    public class OpenSettingsCommand : ICommand
    {
        public void Execute(object parameter)
        {
            var settingsWindow = new SettingsView();
            settingsWindow.ShowDialog();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }
        
        public event EventHandler CanExecuteChanged;
    }
}
