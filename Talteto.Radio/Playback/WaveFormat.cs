namespace Talteto.Radio.Playback
{
    /// <summary>
    /// The format of a station's stream as its server announces it; 0 where it tells nothing.
    /// </summary>
    public class WaveFormat
    {
        public WaveFormat(int bitrateKbps, int sampleRate)
        {
            BitrateKbps = bitrateKbps;
            SampleRate = sampleRate;
        }

        public int BitrateKbps { get; }

        public int SampleRate { get; }

        /// <summary>Bytes of the stream per second of sound.</summary>
        public int BytesPerSecond => BitrateKbps * 1000 / 8;
    }
}
