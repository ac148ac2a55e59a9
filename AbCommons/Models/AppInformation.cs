using System.Collections.Generic;
using System.Globalization;

namespace AbCommons.Models
{
    /// <summary>
    /// What a program says of itself: the values of its settings file (AppId, AppName, Version ...), its purpose
    /// and its features. AppInformationFactory fills it from the program's Properties.Settings.
    /// </summary>
    public class AppInformation
    {
        public int AppId { get; set; }
        public string AppName { get; set; }
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public int Year { get; set; }
        public double Version { get; set; }
        public string VersionString => Version.ToString(CultureInfo.InvariantCulture);
        public string BuildNumber { get; set; }
        public string BuildId { get; set; }
        public string PromoTag { get; set; }
        public string Affiliate { get; set; }
        public string ProVersionAppender { get; set; }
        public string SetupAppId { get; set; }
        public double Price { get; set; }
        public Purpose? Purpose { get; set; }
        public Features Features { get; set; } = new Features();
        public bool DebugMode { get; set; }
        public bool XamlDebugMode { get; set; }
        public Dictionary<string, string> AdditionalParameters { get; } = new Dictionary<string, string>();
    }
}
