using System.ComponentModel;
using AbSettings;

namespace ToolbarTerminator
{
    /// <summary>
    /// The texts of Toolbar Terminator and its background guard, German or English, known to G.Language under
    /// the prefix "ToolbarTerminator.". The guard holds one instance as its resource "static_language".
    /// </summary>
    public class Language
    {
        public const string Prefix = "ToolbarTerminator.";

        public Language()
        {
            LanguageFactory.FillInstance(typeof(Language), this, Prefix);
        }

        [German("Die Startseite von {0} wurde geändert in: {1}")]
        [DefaultValue("The homepage of {0} was changed to: {1}")]
        public string HomepageChanged { get; set; }

        [German("{0} hat einen neuen Suchanbieter: {1}")]
        [DefaultValue("{0} has a new search provider: {1}")]
        public string SearchProviderAdded { get; set; }

        [German("Die Verknüpfung {1} von {0} startet jetzt mit: {2}")]
        [DefaultValue("The {0} shortcut {1} now starts with: {2}")]
        public string ShortcutChanged { get; set; }

        [German("Rückgängig machen")]
        [DefaultValue("Undo")]
        public string Undo { get; set; }

        [German("Beheben")]
        [DefaultValue("Fix")]
        public string Fix { get; set; }

        [German("Nicht mehr anzeigen")]
        [DefaultValue("Don't show again")]
        public string DontShowAgain { get; set; }

        [German("Toolbar Terminator öffnen")]
        [DefaultValue("Open Toolbar Terminator")]
        public string TrayOpen { get; set; }

        [German("Hinweise zurücksetzen")]
        [DefaultValue("Reset notifications")]
        public string TrayResetNotifications { get; set; }

        [German("Beenden")]
        [DefaultValue("Close")]
        public string TrayClose { get; set; }

        [German("Chrome-Startseite zurücksetzen")]
        [DefaultValue("Reset the Chrome homepage")]
        public string ChromeTutorialTitle { get; set; }

        [German("Chrome lässt seine Startseite nur in seinen eigenen Einstellungen ändern. Öffnen Sie in Chrome \"Einstellungen\", dann \"Beim Start\" und \"Darstellung\", und tragen Sie dort Ihre gewünschte Startseite ein.")]
        [DefaultValue("Chrome lets its homepage be changed only in its own settings. In Chrome, open \"Settings\", then \"On startup\" and \"Appearance\", and enter the homepage you want there.")]
        public string ChromeTutorialText { get; set; }

        [German("Schließen")]
        [DefaultValue("Close")]
        public string Close { get; set; }
    }
}
