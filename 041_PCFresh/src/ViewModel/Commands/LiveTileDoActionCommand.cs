/*
 * Command that wraps a required action and can run with a null parameter or a positive integer
 * one.
 */
using System;
using System.Windows.Input;

namespace PCFresh.ViewModel.Commands
{
    class LiveTileDoActionCommand : ICommand
    {
        private readonly Action _execute = null;

        public LiveTileDoActionCommand(Action execute)
        {
            // A null action is refused here, so Execute can call it without a check.
            if (execute == null)
            {
                throw new ArgumentNullException("Action Parameter is null");
            }

            _execute = execute;
        }
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (parameter != null)
            {
                // A non-null parameter is unboxed to int: 3 enables the command, while 0 or -1
                // disables it.
                if ((int)parameter > 0)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored here; only CanExecute uses it.
            _execute();
        }
    }
}
