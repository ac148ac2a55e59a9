using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using AbCommons.Models;
using AbLanguage.Model;

namespace AbLanguage
{
    public delegate void LanguageChangedEventHandler(LanguageMeta newLanguage);

    /// <summary>
    /// The program's texts: one resource dictionary per language, compiled into the program as
    /// Languages/&lt;culture&gt;.xaml (for example Languages/en.xaml). The selected one is merged into the
    /// application's resources, where views and GetTranslation find its keys.
    /// </summary>
    public class LanguageHelper
    {
        private const string Folder = "languages/";
        private const double TextVersion = 1.0;

        public static LanguageHelper Instance { get; } = new LanguageHelper();

        private ResourceDictionary _merged;

        public event LanguageChangedEventHandler LanguageChanged;

        public List<LanguageMeta> Languages { get; private set; } = new List<LanguageMeta>();

        public LanguageMeta SelectedLanguage { get; private set; }

        public bool IsGermanSelected => SelectedLanguage?.LanguageName == "de";

        /// <summary>
        /// Finds the program's languages and selects the named one, else the one of the user's culture, else
        /// English, else the first.
        /// </summary>
        public Task Init(AppInformation appInformation, string languageName)
        {
            Languages = FindLanguages();
            LanguageMeta language = Languages.FirstOrDefault(l => l.LanguageName == languageName)
                ?? Languages.FirstOrDefault(l => l.LanguageName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                ?? Languages.FirstOrDefault(l => l.LanguageName == "en")
                ?? Languages.FirstOrDefault();
            if (language != null)
            {
                ChangeLanguage(language);
            }
            return Task.FromResult(true);
        }

        public void ChangeLanguage(LanguageMeta language)
        {
            var dictionary = new ResourceDictionary
            {
                Source = new Uri("/" + Application.ResourceAssembly.GetName().Name + ";component/Languages/"
                    + language.LanguageName + ".xaml", UriKind.Relative)
            };
            Collection<ResourceDictionary> merged = Application.Current.Resources.MergedDictionaries;
            ResourceDictionary old = _merged ?? merged.FirstOrDefault(d => d.Source != null
                && d.Source.OriginalString.IndexOf("Languages/", StringComparison.OrdinalIgnoreCase) >= 0);
            if (old != null)
            {
                merged.Remove(old);
            }
            merged.Add(dictionary);
            _merged = dictionary;
            SelectedLanguage = language;
            LanguageChanged?.Invoke(language);
        }

        /// <summary>
        /// The text of a key in the selected language; the key itself when no dictionary holds it.
        /// </summary>
        public string GetTranslation(string applicationName, string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }

        private static List<LanguageMeta> FindLanguages()
        {
            var assembly = Application.ResourceAssembly;
            var resources = new ResourceManager(assembly.GetName().Name + ".g", assembly);
            var languages = new List<LanguageMeta>();
            ResourceSet set = resources.GetResourceSet(CultureInfo.InvariantCulture, true, true);
            foreach (DictionaryEntry entry in set)
            {
                string name = (string)entry.Key;
                if (name.StartsWith(Folder) && name.EndsWith(".baml"))
                {
                    languages.Add(new LanguageMeta(new CultureInfo(name.Substring(Folder.Length, name.Length - Folder.Length - 5)), TextVersion));
                }
            }
            return languages;
        }
    }
}
