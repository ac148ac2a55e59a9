using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace AbSettings
{
    /// <summary>
    /// The older programs' texts: the string properties of the classes LanguageFactory fills, in German when the
    /// user's interface language is German, else in English.
    /// </summary>
    public class Language
    {
        private readonly Dictionary<string, PropertyInfo> _entries = new Dictionary<string, PropertyInfo>();

        public bool IsGerman => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de";

        /// <summary>
        /// The text of a key (a property name, with or without its class's prefix); the key itself when unknown.
        /// </summary>
        public string GetEntry(string key)
        {
            PropertyInfo property;
            return _entries.TryGetValue(key, out property) ? GetText(property) : key;
        }

        internal void Register(Type type, string prefix)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.PropertyType == typeof(string) && property.CanWrite)
                {
                    _entries[property.Name] = property;
                    _entries[prefix + property.Name] = property;
                }
            }
        }

        internal string GetText(PropertyInfo property)
        {
            var german = (GermanAttribute)Attribute.GetCustomAttribute(property, typeof(GermanAttribute));
            var english = (DefaultValueAttribute)Attribute.GetCustomAttribute(property, typeof(DefaultValueAttribute));
            return IsGerman && german != null ? german.Text : english?.Value as string ?? property.Name;
        }
    }

    public static class LanguageFactory
    {
        /// <summary>
        /// Sets every public string property of the instance to its text in the current language, and makes
        /// the keys known to G.Language.
        /// </summary>
        public static void FillInstance(Type type, object instance, string prefix)
        {
            G.Language.Register(type, prefix);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(instance, G.Language.GetText(property), null);
                }
            }
        }
    }
}
