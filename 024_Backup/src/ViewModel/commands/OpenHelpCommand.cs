/*
 * Opens the current language's manual file from the application's base directory through the
 * shell. If starting it fails, the exception message is shown in a message box instead.
 */
using Backup.View.Windows;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Backup.ViewModel.commands
{
    public class OpenHelpCommand : ICommand
    {
        public void Execute(object parameter)
        {
            try
            {
                Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\" + App.CurrentLanguage.Manual);
            }
            catch (Exception exception)
            {
                MsgBox.Show(exception.Message);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;        
    }
}
