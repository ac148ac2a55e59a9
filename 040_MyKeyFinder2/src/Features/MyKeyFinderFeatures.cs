namespace MyKeyFinder2.Features
{
    /// <summary>
    /// The program's features: the common ones and the scans the lite version may switch off.
    /// </summary>
    public class MyKeyFinderFeatures : AbCommons.Models.Features
    {
        public bool ScanExternalHdd { get; set; } = true;

        public bool ScanWifiNetworks { get; set; } = true;
    }
}
