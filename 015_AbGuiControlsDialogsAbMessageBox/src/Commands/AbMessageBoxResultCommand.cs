using System;
using System.Windows;
using System.Windows.Input;

namespace AbGui.Controls.Dialogs.AbMessageBox.Commands
{
    /// <summary>
    /// The command of the message box buttons; the button's CommandParameter is its MessageBoxResult.
    /// </summary>
    public class AbMessageBoxResultCommand : ICommand
    {
        private readonly Action<MessageBoxResult> _onResult;

        public AbMessageBoxResultCommand(Action<MessageBoxResult> onResult)
        {
            _onResult = onResult;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _onResult((MessageBoxResult)parameter);
    }
}
