using System.Collections.Generic;
using System.Linq;
using AbCommons.Models;
using AbDefault.ViewModel.ViewModels.Settings;
using AbLanguage;
using AbLog.Interfaces;
using WashAndGo.Dialog.Schedule;
using WashAndGo.Model.ValueObject.Settings;
using AutoClean = WashAndGo.Model.Settings.AutoClean;

namespace WashAndGo.ViewModel.ViewModels
{
    /// <summary>
    /// The program's settings as the screens change them: the automatic cleaning and its times;
    /// Save writes them to the settings file.
    /// </summary>
    public class SettingsViewModel : SettingsViewModelBase
    {
        private readonly Model.Settings _settings;

        public SettingsViewModel(AppInformation appInformation, Model.Settings settings, IAbLog log, LanguageHelper language)
            : base(appInformation, settings, log, language, null)
        {
            _settings = settings;
            Automatisations = new List<AutomatisationValueObject>
            {
                Entry(AutoClean.None, "automation.none"),
                Entry(AutoClean.OnStartup, "automation.onstartup"),
                Entry(AutoClean.InBackground, "automation.inbackground"),
                Entry(AutoClean.OnIdle, "automation.onidle"),
                new AutomatisationDailyValueObject { AutoCleanId = AutoClean.DailySchedule, Schedule = settings.AutoCleaningDailyTiming, ShortDescription = Text("automation.daily") },
                new AutomatisationWeeklyValueObject { AutoCleanId = AutoClean.WeeklySchedule, Schedule = settings.AutoCleaningWeeklyTiming, ShortDescription = Text("automation.weekly") }
            };
            SelectedAutomatisation = Automatisations.FirstOrDefault(item => item.AutoCleanId == settings.AutoCleaning);
        }

        /// <summary>The ways of automatic cleaning the automation screen offers.</summary>
        public List<AutomatisationValueObject> Automatisations { get; }

        public AutomatisationValueObject SelectedAutomatisation { get; set; }

        public DailyContainer DailyAutomatisation
        {
            get => _settings.AutoCleaningDailyTiming;
            set => _settings.AutoCleaningDailyTiming = value;
        }

        public WeeklyContainer WeeklyAutomatisation
        {
            get => _settings.AutoCleaningWeeklyTiming;
            set => _settings.AutoCleaningWeeklyTiming = value;
        }

        /// <summary>Setting it sets up the scheduled task or the background cleaner.</summary>
        public AutoClean AutoCleaning
        {
            get => _settings.AutoCleaning;
            set => _settings.AutoCleaning = value;
        }

        public void Save()
        {
            SaveSettings();
        }

        private AutomatisationValueObject Entry(AutoClean id, string key)
        {
            return new AutomatisationValueObject { AutoCleanId = id, ShortDescription = Text(key) };
        }

        private string Text(string key)
        {
            return _settings.GetTranslatedString(key);
        }
    }
}
