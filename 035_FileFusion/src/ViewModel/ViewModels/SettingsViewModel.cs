namespace FileFusion.ViewModel.ViewModels
{
  using AbCommons.Enum;
  using AbCommons.Helper;
  using AbCommons.ViewModels;

  using AbDefault.ViewModel.ViewModels.Settings;

  using AbMft.Helper;

  using PrinoTia;

  using FileFusion.Model.Enum;
  using FileFusion.Model.Helper;

  /// <summary>
  /// All settings behaviour comes from the base. This only supplies the app's shared services and
  /// the registered user e-mail.
  /// </summary>
  public class SettingsViewModel : SettingsViewModelBase
  {

    public SettingsViewModel()
      : base(AbDefault.AbstractApplication.AppInformation, App.Settings,
        AbDefault.AbstractApplication.Log, AbDefault.AbstractApplication.Language, PrinoTiaFacade.GetUserEmail())
    {
    }
    
  }
}
