using System;
using System.Windows;
using System.Windows.Input;

namespace GreetingCardMaker.ViewModel.Commands
{
    /// <summary>
    /// Ends the program.
    /// </summary>
    public class CloseApplicationCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// CanExecute is always true, so no handlers are kept.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
    }
}
