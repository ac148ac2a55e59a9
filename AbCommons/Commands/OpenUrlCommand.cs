using System;
using System.Windows.Input;
using AbCommons.Helper;

namespace AbCommons.Commands
{
    /// <summary>
    /// Opens the address given as parameter in the default browser.
    /// </summary>
    public class OpenUrlCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => parameter is string;

        public void Execute(object parameter) => InternetHelper.OpenUrl((string)parameter);
    }
}
