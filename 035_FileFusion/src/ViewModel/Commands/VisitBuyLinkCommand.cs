/*
 * Opens the purchase link from the user-scoped settings through the shared URL command, then
 * raises CanExecuteChanged.
 */
using AbCommons.Commands;
using System;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands {
    public class VisitBuyLinkCommand : ICommand {
        public void Execute(object parameter) {

            OpenUrlCommand buyCommand = new OpenUrlCommand();

            // Read on each run, so a changed BuyLink value takes effect without a restart.
            string buyLink = Properties.Settings.Default.BuyLink;
            buyCommand.Execute(buyLink);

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
