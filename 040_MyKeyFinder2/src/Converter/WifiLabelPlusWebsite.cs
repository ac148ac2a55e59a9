/*
 * Builds the Wi‑Fi label shown to the user, masking it when the selected website feature turns
 * Wi‑Fi scanning off.
 */
using System.Windows;
using MyKeyFinder2.Features;
using MyKeyFinder2.Model;

namespace MyKeyFinder2.Converter
{
    public class WifiLabelPlusWebsite
    {
        public static string GetWifiLabel(string value)
        {
            var s = value;

            if (Model.Settings.Instance.SelectedWebsiteFeature != WebsiteFeature.WlanScanOff &&
                Model.Settings.Instance.SelectedWebsiteFeature != WebsiteFeature.WlanHddScanOff)
                return s;

            // For example, "HomeNetwork" becomes "HomeN - " plus the HiddenInLite resource; names
            // of five characters or fewer get "***" instead.
            if (s.Length > 5)
            {
                return s.Substring(0, 5) + " - " + Application.Current.FindResource("MyKeyFinder2.Converter.HiddenInLite");
            }

            return "*** - " + Application.Current.FindResource("MyKeyFinder2.Converter.HiddenInLite");
        }
    }
}
