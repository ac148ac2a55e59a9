/*
 * Offers a single command that asks the shared mediator for the view shown before this one; the
 * command parameter is ignored.
 */
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using FileFusion.Model.Mediator;

namespace FileFusion.ViewModel.ViewModels
{
    public class TrialExpertSettingsViewModel : BaseViewModel
    {
        public ICommand GoBackCommand { get; set; }

        public TrialExpertSettingsViewModel()
        {
            GoBackCommand = new RelayCommand(GoBack);

        }

        private void GoBack(object obj)
        {
            Mediator.Instance.NotifyColleagues(MediatorToken.ChangeToLastView);
        }
    }
}
