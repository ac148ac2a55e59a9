using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using FileFusion.Model.Mediator;
using FusionLogic.Models;

namespace FileFusion.ViewModel.ViewModels
{
    /// <summary>
    /// View model of the full version's expert settings: the screen edits the configuration that the folder screen
    /// built, then scans with it, or goes back as the trial's screen does.
    /// </summary>
    public class ExpertSettingsViewModel : BaseViewModel
    {
        public FusionConfiguration Configuration { get; }

        public ICommand GoBackCommand { get; }

        public ICommand ScanCommand { get; }

        public ExpertSettingsViewModel(FusionConfiguration configuration)
        {
            Configuration = configuration;
            GoBackCommand = new RelayCommand(obj => Mediator.Instance.NotifyColleagues(MediatorToken.ChangeToLastView));
            ScanCommand = new RelayCommand(Scan);
        }

        private void Scan(object obj)
        {
            Mediator.Instance.NotifyColleagues(MediatorToken.HideNavigation);
            Mediator.Instance.NotifyColleagues(MediatorToken.ChangeToScanView, Configuration);
        }
    }
}
