/*
 * Loads the app description from a JSON config file and accepts two layouts. The current layout is
 * deserialized straight into AbCommons.Models.AppInformation. If that throws, the file is read
 * again into the private string-based class below and converted field by field, with GetPurpose
 * mapping its purpose text onto the Purpose enum. Both failures are logged at Info level, and null
 * is returned when neither layout can be read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;

namespace VelroRix.Helper
{
    internal class AppInformationHelper
    {
        public static AbCommons.Models.AppInformation GetAppInformationFromFile(string configFilePath)
        {
            try
            {
                return SerializationHelper.JsonDeserializeFromFile<AbCommons.Models.AppInformation>(configFilePath);
            }
            catch (Exception jsonDeserializeException)
            {
                // Any exception leads to the second attempt, not only a format mismatch, and only
                // its message is logged here.
                AbstractApplication.Log.Info($"Error on deserializing AppInformation for config file path: {configFilePath}. {jsonDeserializeException.Message}");
                try
                {
                    // Inside this class the bare name AppInformation means the nested string-typed
                    // class. That is why the target type of the conversion is written with its
                    // full namespace.
                    var appInformation = SerializationHelper.JsonDeserializeFromFile<AppInformationHelper.AppInformation>(configFilePath);
                    // Numbers are parsed from text. A null AppId or Year becomes 0 through
                    // Convert.ToInt32, and Version is parsed with the invariant culture, so "1.5"
                    // gives 1.5 on any machine locale. Affiliate is carried over as PromoTag. Text
                    // that is not a number throws a FormatException, and the catch below turns
                    // that into a null result.
                    var result = new AbCommons.Models.AppInformation
                    {
                        Features = appInformation.Features,
                        AppId = Convert.ToInt32(appInformation.AppId),
                        AppName = appInformation.AppName,
                        Version = Convert.ToDouble(appInformation.Version,System.Globalization.CultureInfo.InvariantCulture),
                        PromoTag = appInformation.Affiliate,
                        Title = appInformation.Title,
                        CompanyName = appInformation.CompanyName,
                        Year = Convert.ToInt32(appInformation.Year),
                        BuildNumber = appInformation.BuildNumber,
                        BuildId = appInformation.BuildId,
                        Purpose = GetPurpose(appInformation),
                        ProVersionAppender = appInformation.ProVersionAppender
                    };
                    if (appInformation.AdditionalParameters != null)
                    {
                        foreach (var parameter in appInformation.AdditionalParameters)
                        {
                            // Add throws if result.AdditionalParameters already holds the key,
                            // which also ends in the null return.
                            result.AdditionalParameters.Add(parameter.Key, parameter.Value);
                        }
                    }
                    // The old layout has no price, XAML debug flag or setup app id, so these get
                    // fixed values.
                    result.DebugMode = appInformation.DebugMode;
                    result.Price = 0;
                    result.XamlDebugMode = false;
                    result.SetupAppId = null;
                    return result;
                }
                catch (Exception oldAppInformationDeserializeException)
                {
                    AbstractApplication.Log.Info($"Error on deserializing old AppInformation class for config file path: {configFilePath}", oldAppInformationDeserializeException);
                    return null;
                }
                
            }
        }
        
        

        /// <summary>
        /// Matches the old purpose text without regard to case. "SHOP" gives PaidVersion and
        /// "PROMO" gives Promo, so "shop" also yields PaidVersion. "WEBSITE", blank text and any
        /// other value give Download, and the last two also write an Info log with the app id. The
        /// nullable result is never null.
        /// </summary>
        private static Purpose? GetPurpose(AppInformation oldAppInformation)
        {
            var purpose = oldAppInformation.Purpose;
            if (string.IsNullOrWhiteSpace(purpose))
            {
                AbstractApplication.Log.Info("Empty purpose string found for #" + oldAppInformation.AppId);
                return Purpose.Download;
            }

            if (purpose.Equals("SHOP", StringComparison.OrdinalIgnoreCase))
            {
                return Purpose.PaidVersion;

            }

            if (purpose.Equals("WEBSITE", StringComparison.OrdinalIgnoreCase))
            {
                return Purpose.Download;
            }

            if (purpose.Equals("PROMO", StringComparison.OrdinalIgnoreCase))
            {
                return Purpose.Promo;
            }

            AbstractApplication.Log.Info("Non-standard purpose string found for #" + oldAppInformation.AppId + "(" + purpose + ")");
            return Purpose.Download;
        }

        /// <summary>
        /// Shape of the old config layout, where every value except Features, AdditionalParameters
        /// and DebugMode is text. The constructor starts Features as an empty instance.
        /// </summary>
        [DataContract]
        private class AppInformation
        {
            public AppInformation()
            {
                Features = new Features();
            }

            [DataMember]
            public Features Features { get; set; }
            [DataMember]
            public string AppId { get; set; }
            [DataMember]
            public string AppName { get; set; }
            [DataMember]
            public string Version { get; set; }
            [DataMember]
            public string Affiliate { get; set; }
            [DataMember]
            public string Title { get; set; }
            [DataMember]
            public string CompanyName { get; set; }
            [DataMember]
            public string Year { get; set; }
            [DataMember]
            public string BuildNumber { get; set; }
            [DataMember]
            public string BuildId { get; set; }
            [DataMember]
            public string Purpose { get; set; }
            [DataMember]
            public string ProVersionAppender { get; set; }
            [DataMember]
            public readonly Dictionary<string, string> AdditionalParameters = new Dictionary<string, string>();
            [DataMember]
            public bool DebugMode{ get; set; }
        }

    }
}
