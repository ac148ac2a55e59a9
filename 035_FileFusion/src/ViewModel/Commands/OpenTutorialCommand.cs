/*
 * Asks through the mediator for the tutorial to open. It is always executable and raises
 * CanExecuteChanged after each run without changing its result.
 */
using FileFusion.Model.Mediator;
using System;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {
    public class OpenTutorialCommand : ICommand {
        public void Execute(object parameter) {
            Mediator.Instance.NotifyColleagues(MediatorToken.OpenTutorial);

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
