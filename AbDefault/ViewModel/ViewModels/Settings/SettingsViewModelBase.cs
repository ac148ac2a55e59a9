using System.Collections.Generic;
using AbCommons.Helper;
using AbCommons.Models;
using AbCommons.ViewModels;
using AbLanguage;
using AbLanguage.Model;
using AbLog.Interfaces;

namespace AbDefault.ViewModel.ViewModels.Settings
{
    /// <summary>
    /// The settings every program's settings screen shows: language, automatic update check, the registered
    /// e-mail and the version. Changes are saved at once.
    /// </summary>
    public class SettingsViewModelBase : BaseViewModel
    {
        public SettingsViewModelBase(AppInformation appInformation, ISettings settings, IAbLog log, LanguageHelper language, string email)
        {
            AppInformation = appInformation;
            Settings = settings;
            Log = log;
            Language = language;
            Email = email;
        }

        protected AppInformation AppInformation { get; }

        protected ISettings Settings { get; }

        protected IAbLog Log { get; }

        protected LanguageHelper Language { get; }

        public string Email { get; }

        public string VersionText => $"{AppInformation.Title} {AppInformation.VersionString}";

        public List<LanguageMeta> Languages => Language.Languages;

        public LanguageMeta SelectedLanguage
        {
            get => Language.SelectedLanguage;
            set
            {
                if (value == null || value == Language.SelectedLanguage)
                {
                    return;
                }
                Language.ChangeLanguage(value);
                Settings.Language = value.LanguageName;
                SaveSettings();
                InvokePropertyChanged();
            }
        }

        public bool IsAutomaticUpdateEnabled
        {
            get => Settings.IsAutomaticUpdateEnabled;
            set
            {
                Settings.IsAutomaticUpdateEnabled = value;
                SaveSettings();
                InvokePropertyChanged();
            }
        }

        public void SaveSettings()
        {
            Settings.Save(ApplicationPathHelper.GetApplicationJsonSettingsPath(AppInformation));
            Log.Info("Settings saved");
        }
    }
}
