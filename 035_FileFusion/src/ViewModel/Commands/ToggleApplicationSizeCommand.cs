/*
 * Switches the main window between maximized and normal size, and is always executable.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {

    public class ToggleApplicationSizeCommand : ICommand {
        /// <summary>
        /// Any state other than maximized, including minimized, becomes maximized, and only a
        /// maximized window goes back to normal.
        /// </summary>
        public void Execute(object parameter) {
            // Werte das Argument für den aktuellen Zustand des Fensters aus
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;

            if (CanExecuteChanged != null) {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter) {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
