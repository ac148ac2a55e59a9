/*
 * Settings screen view model whose constructor supplies the shared settings base with the
 * application's info, settings, log and language, plus the user email read from PrinoTiaFacade.
 */
using AbDefault;
using PrinoTia;
using PCFresh.Model;
using System.Windows.Controls;

namespace PCFresh.ViewModel.ViewModels
{
    public class SettingsViewModel : AbDefault.ViewModel.ViewModels.Settings.SettingsViewModelBase
    {
        public SettingsViewModel() :base(AbDefault.AbstractApplication.AppInformation,
                     App.Settings, AbDefault.AbstractApplication.Log, AbDefault.AbstractApplication.Language,
                     PrinoTia.PrinoTiaFacade.GetUserEmail()) { }
    }
}
