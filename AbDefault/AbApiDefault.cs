using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using AbCommons.Models;

namespace AbDefault
{
    public static class AbApiDefault
    {
        /// <summary>
        /// The request settings of a program's update check: its name, version, id, language, promotion tag and
        /// the versions of its language texts, then the additional parameters.
        /// </summary>
        public static NameValueCollection DefaultRequestSettings(AppInformation appInformation, string languageName,
            Dictionary<string, double> languageVersions = null, NameValueCollection additionalParameters = null)
        {
            var settings = new NameValueCollection
            {
                { "appname", appInformation.AppName },
                { "appversion", appInformation.Version.ToString(CultureInfo.InvariantCulture) },
                { "appid", appInformation.AppId.ToString(CultureInfo.InvariantCulture) },
                { "language", languageName }
            };
            if (!string.IsNullOrEmpty(appInformation.PromoTag))
            {
                settings.Add("affiliate", appInformation.PromoTag);
            }
            foreach (KeyValuePair<string, double> language in languageVersions ?? new Dictionary<string, double>())
            {
                settings.Add("languageversion_" + language.Key, language.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (additionalParameters != null)
            {
                settings.Add(additionalParameters);
            }
            return settings;
        }
    }
}
