/*
 * Asks through the mediator for the shutdown dialog instead of closing directly, and is always
 * executable.
 */
using FileFusion.Model.Mediator;
using System;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {
    public class CloseApplicationCommand : ICommand {
        public bool CanExecute(object parameter) {
            return true;
        }

        public void Execute(object parameter) {
            Mediator.Instance.NotifyColleagues(MediatorToken.RaiseShutdownDialog);
        }

        /// <summary>
        /// The accessors ignore handlers, so subscribers are never notified, which does not matter
        /// here because CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            add {
            }
            remove {
            }
        }
    }
}
