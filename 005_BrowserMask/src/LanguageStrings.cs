/*
 * Holds the user-interface strings of the app as bindable string properties, each tagged with a
 * German text and an English default. LanguageFactory.FillInstance receives the type, an instance
 * and Prefix whenever an instance is created or G.CurrentLanguageChanged fires. After a change,
 * PropertyChanged is raised once for every public instance property name, so all bindings re-read
 * their values. Instance lazily creates a shared object, and every constructor call also makes the
 * new object the shared one.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AbSettings;

namespace BrowserMask
{
    public class LanguageStrings : INotifyPropertyChanged
    {
        public const string Prefix = "BrowserMask.";
        private static LanguageStrings mInstance;
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The extra language-change handler is only added when the getter itself creates the
        /// instance. If a constructor ran first, for example from XAML, that instance is returned
        /// as it is. After the getter creates it, a language change runs both this handler and the
        /// constructor's handler on the same object; only the constructor's handler raises
        /// PropertyChanged.
        /// </summary>
        public static LanguageStrings Instance
        {
            get
            {
                if (mInstance == null)
                {
                    ResetInstance();
                    G.CurrentLanguageChanged += (d, e) => LanguageFactory.FillInstance(typeof (LanguageStrings), mInstance, Prefix);
                }

                return mInstance;
            }
            private set { mInstance = value; }
        }

        /// <summary>
        /// Evaluated per instance before the constructor body. It lists public instance properties
        /// only, so this field and the static Instance are not included; the result is every string
        /// property below.
        /// </summary>
        public string[] mProperties = (from y in typeof(LanguageStrings).GetProperties(BindingFlags.Instance | BindingFlags.Public) select y.Name).ToArray();

        /// <summary>
        /// The constructor always overwrites mInstance, so Instance returns the most recently
        /// constructed object. Its handler captures this object, and a language change refills and
        /// re-notifies each instance ever built.
        /// </summary>
        public LanguageStrings()
        {
            LanguageFactory.FillInstance(typeof (LanguageStrings), this, Prefix);
            
            mInstance = this;
            G.CurrentLanguageChanged += (d, e) =>
                                            {
                                                LanguageFactory.FillInstance(typeof(LanguageStrings), this, Prefix);
                                                NotifyAllPropertyChanged();
                                            };
        }

        /// <summary>
        /// The new object is already filled by its constructor. The second fill and the
        /// notification go to the same object, which has no subscribers yet at this point.
        /// </summary>
        private static void ResetInstance()
        {
            mInstance = new LanguageStrings();
            LanguageFactory.FillInstance(typeof (LanguageStrings), mInstance, Prefix);
            mInstance.NotifyAllPropertyChanged();
        }

        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private void NotifyAllPropertyChanged()
        {
            foreach (string info in mProperties)
            {
                NotifyPropertyChanged(info);
            }
        }

        [German("Einstellungen")]
        [DefaultValue("Settings")]
        public string MainWindow_Settings { get; set; }

        [German("Übersicht")]
        [DefaultValue("Overview")]
        public string MainWindow_Overview { get; set; }

        [German("Schließen")]
        [DefaultValue("Close")]
        public string MainWindow_Close { get; set; }

        [German("Automatischer Start")]
        [DefaultValue("Automatic Start")]
        public string Settings_AutoStartTitle { get; set; }

        [German("Browser-Tarnkappe beim Windows-Start automatisch aktivieren")]
        [DefaultValue("Activate StealthBrowser after Windows start automatically")]
        public string Settings_AutoStartDescription { get; set; }

        /// <summary>
        /// {0} appears twice, so a single format argument fills both places.
        /// </summary>
        [German("Die Anwendung {0} läuft noch. Wollen Sie diese beenden und {0} erneut öffnen?")]
        [DefaultValue("The application {0} is running. Do you want to terminate it and open {0} again?")]
        public string IsRunning { get; set; }

        [German("Browser-Tarnkappe")]
        [DefaultValue("StealthBrowser")]
        public string BrowserMask { get; set; }
        
        [German("Browser-Tarnkappe aktivieren/deaktivieren")]
        [DefaultValue("Activate/Deactivate StealthBrowser")]
        public string BrowserMaskToggle { get; set; }

        [German("Browser")]
        [DefaultValue("Browser")]
        public string BrowserContainerTitle { get; set; }

        [German("Aktionen")]
        [DefaultValue("Actions")]
        public string ActionContainerTitle { get; set; }

        [German("Nicht installiert")]
        [DefaultValue("Not installed")]
        public string BrowserNotInstalled { get; set; }

        [German("Nicht aktiv")]
        [DefaultValue("Not running")]
        public string BrowserNotActive { get; set; }

        [German("Momentan aktiv")]
        [DefaultValue("Now running")]
        public string BrowserActive { get; set; }

        /// <summary>
        /// These three texts have no subject and start in lowercase, so they read as the end of a
        /// sentence that follows another word.
        /// </summary>
        [German("wurde gestartet.")]
        [DefaultValue("is running.")]
        public string BrowserIsActive { get; set; }

        [German("wurde geschlossen.")]
        [DefaultValue("has been closed.")]
        public string BrowserWasClosed { get; set; }

        [German("wurde anonymisiert.")]
        [DefaultValue("has been anonymized.")]
        public string BrowserIsAnonymized { get; set; }

        [German("Browser-Tarnkappe anzeigen")]
        [DefaultValue("Show StealthBrowser")]
        public string TrayIconShow { get; set; }

        [German("Browser-Tarnkappe beenden")]
        [DefaultValue("Close StealthBrowser")]
        public string TrayIconClose { get; set; }

        [German("BrowserCheck")]
        [DefaultValue("BrowserCheck")]
        public string BrowserCheck { get; set; }
        
        [German("BrowserCheck aktivieren/deaktivieren")]
        [DefaultValue("Activate/Deactivate BrowserCheck")]
        public string BrowserCheckToggle { get; set; }
        
        [German("Automatisch optimieren, wenn nötig")]
		[DefaultValue("Optimize automatically when required")]
        public string BrowserCheckPerformAutomatically { get; set; }

        [German("BrowserCheck prüft beim Beenden eines Browsers, ob alle Einstellungen wie vorgegeben eingestellt sind oder angepasst werden sollten.")]
        [DefaultValue("When closing a browser, BrowserCheck checks if its settings are still optimized or if they have to be optimized.")]
        public string BrowserCheckDesc { get; set; }

        [German("Einstellungen wurden verändert")]
        [DefaultValue("Settings have changed")]
        public string BrowserCheckChangeSettingWindowTitle { get; set; }

        [German("Folgende Einstellung(en) sind nicht mehr wie empfohlen eingestellt:")]
        [DefaultValue("The following settings are not optimized anymore:")]
        public string BrowserCheckChangeSettingWindowDesc { get; set; }

        [German("Jetzt optimieren")]
        [DefaultValue("Optimize Now")]
        public string BrowserCheckChangeSettingWindowOptimizeNow { get; set; }

        [German("Funktionen")]
        [DefaultValue("Features")]
        public string Features { get; set; }

        [German("Einstellungen optimiert")]
        [DefaultValue("Settings optimized")]
        public string BrowserCheckSettingsOptimizedTitle { get; set; }

        [German("Folgende Einstellung(en) wurden optimiert:")]
        [DefaultValue("The following settings have been optimized:")]
        public string BrowserCheckSettingsOptimizedDesc { get; set; }
    }
}
