namespace Talteto.Converter.Commons.Models
{
    /// <summary>
    /// The quality a song is converted to: the bitrate in kbps and the name shown for it.
    /// </summary>
    public class SongConversionQuality
    {
        public SongConversionQuality(string bitrate, string displayName)
        {
            Bitrate = bitrate;
            DisplayName = displayName;
        }

        public string Bitrate { get; }

        public string DisplayName { get; }
    }
}
