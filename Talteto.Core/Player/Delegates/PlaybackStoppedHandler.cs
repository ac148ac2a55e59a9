namespace Talteto.Core.Player.Delegates
{
    public delegate void PlaybackStoppedHandler(PlaybackStoppedEventArgs e);
}
