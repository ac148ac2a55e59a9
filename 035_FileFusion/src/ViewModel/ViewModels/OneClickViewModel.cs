/*
 * Starts a one-click optimisation. The command removes an expired version restriction, logs, hides
 * navigation, then sends ChangeToScanView with an all-folders configuration, which MainViewModel
 * turns into the deduplication view.
 */
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using PrinoTia;
using PrinoTia.IoC;
using FileFusion.Helper;
using FileFusion.Model.Mediator;
using FusionLogic.File_Comparison;
using FusionLogic.Hardlink_Reversion.Models;
using FusionLogic.Models;

namespace FileFusion.ViewModel.ViewModels
{
    public class OneClickViewModel : BaseViewModel
    {
        private IMediator mediator;

        public ICommand StartOneClickCommand { get; set; }

        public OneClickViewModel()
        {
            this.mediator = Mediator.Instance;
            this.StartOneClickCommand = new RelayCommand(InitiateOneClick);
        }

        /// <summary>
        /// Initiates the behaviour to start the optimisation when starting the one-click feature
        /// </summary>
        /// <param name="obj"></param>
        private void InitiateOneClick(object obj)
        {
            // Check if Version Restriction is expired and try to remove it
            VersionRestrictionHelper restrictionHelper = new VersionRestrictionHelper();

            // Same check as in folder selection: null means no restriction is stored, and only an
            // expired one is removed before scanning.
            var restriction = restrictionHelper.getVersionRestriction();
            if (restriction != null && restriction.IsExpired)
            {
                AbstractApplication.Log.Info("Remove Version Restriction, because it was updated to a full version");
                restrictionHelper.RemoveVersionRestriction();
            }

            AbstractApplication.Log.Info("Start One Click Optimisation");
            this.mediator.NotifyColleagues(MediatorToken.HideNavigation);
            // Passes null sources with ScanLocation.AllFolders, where folder selection passes the
            // selected paths; the remaining arguments are the same.
            this.mediator.NotifyColleagues(MediatorToken.ChangeToScanView, new FusionConfiguration(
                ScanLocation.AllFolders,
                null,
                ReversionType.Hardlink,
                ComparisonAlgorithm.CryptographicHash,
                false,
                4096,
                false,
                true,
                false));
        }
    }
}
