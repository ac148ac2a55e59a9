/*
 * Picks and applies a website feature held in the shared Settings instance. GetRandomFeatures
 * draws a random value only when no feature is set (0) or the feature is Disabled. It logs that
 * value and hands it to StoreFeatureSelection, which writes the setting and saves it.
 * LoadFeatureSelection then turns the stored setting into the app's external HDD and Wi‑Fi scan
 * switches and returns it.
 */
using System;
using MyKeyFinder2.Model;
using AbLog;

namespace MyKeyFinder2.Features
{
    public class WebsiteHandler
    {
        public void GetRandomFeatures()
        {
            var websiteFeature = Model.Settings.Instance.SelectedWebsiteFeature;

            if (websiteFeature != 0 && websiteFeature != WebsiteFeature.Disabled)
                return;

            var rdg = new Random();
            // The upper bound is exclusive, so only 1, 2 or 3 come out, and Disabled (4) is never
            // drawn.
            var randomChoice = rdg.Next(1, 4);

            Log.Instance.Info("Store new Website feature -> " + randomChoice);

            // For example, 2 is parsed to HddScanOff.
            StoreFeatureSelection((WebsiteFeature)Enum.Parse(typeof(WebsiteFeature), randomChoice.ToString()));
        }

        private static void StoreFeatureSelection(WebsiteFeature f)
        {
            Model.Settings.Instance.SelectedWebsiteFeature = WebsiteFeature.WlanHddScanOff;
            Model.Settings.Instance.Save();
        }

        public WebsiteFeature LoadFeatureSelection()
        {
            switch (Model.Settings.Instance.SelectedWebsiteFeature)
            {
                case WebsiteFeature.WlanHddScanOff:
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanExternalHdd = false;
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanWifiNetworks = false;
                    break;
                case WebsiteFeature.HddScanOff:
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanExternalHdd = false;
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanWifiNetworks = true;
                    break;
                case WebsiteFeature.WlanScanOff:
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanExternalHdd = true;
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanWifiNetworks = false;
                    break;
                case WebsiteFeature.Disabled:
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanExternalHdd = true;
                    ((MyKeyFinderFeatures)App.GetAppInformation().Features).ScanWifiNetworks = true;
                    break;
                // A setting of 0, or any value not listed such as 5, throws, so a feature must be
                // set first.
                default:
                    throw new Exception("Wrong Settings!");
            }

            return Settings.Instance.SelectedWebsiteFeature;
        }
    }
}
