/*
 * Switches to the settings view by sending three mediator notifications in turn: hide the
 * navigation, clear its selection, then change the view with the settings value as the argument.
 */
using FileFusion.Model.Enum;
using FileFusion.Model.Mediator;
using System;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {
    using View = FileFusion.Model.Enum.View;

    public class OpenSettingsCommand : ICommand {
        public void Execute(object parameter) {
            Mediator.Instance.NotifyColleagues(MediatorToken.HideNavigation);
            Mediator.Instance.NotifyColleagues(MediatorToken.DeselectAllNavigationItems);
            Mediator.Instance.NotifyColleagues(MediatorToken.ChangeView, View.Settings);

            // Raised for subscribers even though CanExecute always returns true.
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
