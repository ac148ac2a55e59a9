/*
 * Minimizes the main window and ties the command's enabled state to the window state through the
 * StateChanged event.
 */
using System;
using System.Windows;
using System.Windows.Input;
using AbDefault;
using MemoryOptimizer.Helper;

namespace PCFresh.ViewModel.Commands
{
    public class MinimizeApplicationCommand : ICommand
    {
        public  void Execute(object parameter)
        {
            // Removing the handler before adding it keeps exactly one subscription however often
            // Execute runs.
            App.Current.MainWindow.StateChanged -= OnMainWindowStateChanged;
            App.Current.MainWindow.StateChanged += OnMainWindowStateChanged;
            App.Current.MainWindow.WindowState = WindowState.Minimized;
            MemoryHelper.UseMemoryTrick(AbstractApplication.Log);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            // Disabled while minimized. OnMainWindowStateChanged raises CanExecuteChanged, so
            // bound controls enable again after a restore.
            return (App.Current.MainWindow.WindowState != WindowState.Minimized);
        }

        public event EventHandler CanExecuteChanged;

        private void OnMainWindowStateChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
