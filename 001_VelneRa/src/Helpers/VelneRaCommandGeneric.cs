using System;
using System.Windows.Input;

namespace VelneRa.Helpers
{
    /// <summary>
    /// Command that forwards Execute and CanExecute to delegates. The parameter is cast to T, so
    /// the bound CommandParameter must be a T; any other type throws InvalidCastException.
    /// </summary>
    public class VelneRaCommandGeneric<T> : ICommand
    {
        private readonly Action<T> _execute = null;
        private readonly Predicate<T> _canExecute = null;

         /// <summary>
        /// Initializes a new instance of <see cref="VelneRaCommandGeneric{T}"/>.
        /// </summary>
        /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
        /// <remarks><see cref="CanExecute"/> will always return true.</remarks>
        public VelneRaCommandGeneric(Action<T> execute)
            : this(execute, null)
        {
        }
        /// <summary>
        /// Initializes a new instance of <see cref="VelneRaCommandGeneric{T}"/>.
        /// </summary>
        /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
        /// <param name="canExecute">Delegate to execute when CanExecute is called on the command.  This can be null.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="execute"/> is <see langword="null" />.</exception>
        public VelneRaCommandGeneric(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return _canExecute == null ? true : _canExecute((T)parameter);
        }
        /// <summary>
        /// Handlers subscribe to CommandManager.RequerySuggested only when a predicate exists.
        /// Without one, CanExecute never changes, so WPF never needs to re-query it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (this._canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (this._canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }



        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
