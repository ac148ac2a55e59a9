/*
 * Supplies the settings screen by passing the application information, settings, log, language and
 * the user email from PrinoTiaFacade to SettingsViewModelBase. It adds no members of its own.
 */
namespace FileFusion.ViewModel.ViewModels
{
  using AbCommons.Helper;
  using AbCommons.ViewModels;

  using AbDefault.ViewModel.ViewModels.Settings;

  using PrinoTia;

  using FileFusion.Model.Enum;

  public class SettingsViewModel : SettingsViewModelBase
  {

    public SettingsViewModel()
      : base(AbDefault.AbstractApplication.AppInformation, App.Settings,
        AbDefault.AbstractApplication.Log, AbDefault.AbstractApplication.Language, PrinoTiaFacade.GetUserEmail())
    {
    }
    
  }
}
