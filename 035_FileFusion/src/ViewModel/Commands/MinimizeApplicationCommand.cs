/*
 * Minimizes the main window and disables itself while the window stays minimized, re-raising
 * CanExecuteChanged whenever the window state changes.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {
    public class MinimizeApplicationCommand : ICommand {
        public void Execute(object parameter) {
            Window mainWindow = Application.Current.MainWindow;
            // Removing before adding keeps exactly one subscription, however often the command
            // runs.
            mainWindow.StateChanged -= OnMainWindowStateChanged;
            mainWindow.StateChanged += OnMainWindowStateChanged;
            mainWindow.WindowState = WindowState.Minimized;
            if (CanExecuteChanged != null) {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter) {
            // Reads the live window state, so the result turns true again after the window is
            // restored.
            return Application.Current.MainWindow.WindowState != WindowState.Minimized;
        }

        public event EventHandler CanExecuteChanged;

        private void OnMainWindowStateChanged(object sender, EventArgs e) {
            if (CanExecuteChanged != null) {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
