// Stand-in for CSCore (not served): the playback states a sound output reports.
namespace CSCore.SoundOut
{
    public enum PlaybackState
    {
        Stopped,
        Playing,
        Paused
    }
}
