/*
 * Closes the Window passed as the command parameter; any other parameter, null included, throws
 * NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Backup.ViewModel.commands
{
    public class CloseWindowCommand : ICommand
    {
        /// <summary>
        /// Static, so one shutdown flag is shared by every instance, and once it is set CanExecute
        /// returns false everywhere.
        /// </summary>
        private static bool _isShutingDown;

        public void Execute(object parameter)
        {
            var window = parameter as Window;
            if (parameter is Window == false)
                throw new NotSupportedException("paramter :" + parameter);
            window.Close();
            
        }

        private void ShutDown()
        {
            // The flag makes any second call return at once. Each panel among the main window's
            // logical children is walked and hidden before the application shuts down.
            if (_isShutingDown) return;
            _isShutingDown = true;
            var children = LogicalTreeHelper.GetChildren(Application.Current.MainWindow);
            foreach (Panel panel in children)
            {
                if (panel == null) continue;
                RemoveAllChildren(panel);
            }

            Application.Current.Shutdown();
        }

        private static void RemoveAllChildren(Panel parent)
        {
            // Descends depth-first into nested panels, panel items of items controls and panel
            // content of user controls, and hides each child after its descendants.
            foreach (FrameworkElement tmpChild in parent.Children)
            {
                if (tmpChild is Panel)
                {
                    RemoveAllChildren(tmpChild as Panel);
                }
                else if (tmpChild is ItemsControl)
                {
                    var itemsControl = tmpChild as ItemsControl;
                    foreach (var item in itemsControl.Items)
                    {
                        if (item is Panel) RemoveAllChildren(item as Panel);
                    }
                }
                else if (tmpChild is UserControl)
                {
                    var userContol = tmpChild as UserControl;
                    if (userContol.Content is Panel)
                        RemoveAllChildren(userContol.Content as Panel);
                }
                tmpChild.Visibility = Visibility.Hidden;
            }
        }

        public bool CanExecute(object parameter)
        {
            return !_isShutingDown;
        }
        
        public event EventHandler CanExecuteChanged;
    }
}
