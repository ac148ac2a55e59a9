// Stand-in for the advertisement banner (an ad service): it shows no advertisement and takes no space.
using System.Windows;
using System.Windows.Controls;

namespace YouTubeSongDownloader.Advertisement.View
{
    public class AdvertisementBanner : ContentControl
    {
        public AdvertisementBanner()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
