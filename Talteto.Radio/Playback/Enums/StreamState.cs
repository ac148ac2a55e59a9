namespace Talteto.Radio.Playback.Enums
{
    public enum StreamState
    {
        Unknown,
        Connecting,
        Playing,
        Stopped,
        Faulted
    }
}
