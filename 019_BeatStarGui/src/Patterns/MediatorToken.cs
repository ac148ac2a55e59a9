namespace BeatStar.Gui.Patterns
{
    /// <summary>
    /// The messages the view models send each other through the mediator.
    /// </summary>
    public enum MediatorToken
    {
        ApplicationShutdown,
        DisplayPage,
        IsOnline,
        IsOffline,
        FavouritesChanged,
        ShowStationConnectingMessage,
        StationConnecting,
        StationConnected,
        StationDisconnected,
        StreamStateChanged,
        NewSong,
        PlayPauseCommand,
        StopAllPlayback,
        SetVolume,
        SetVolumeResponse,
        GetVolume,
        GetVolumeResponse,
        StartRecording,
        StopRecording,
        RecordingStarted,
        RecordingStopped,
        DurationTime,
        PlayRecording,
        StopRecordingPlayback,
        ShowConversionNotification,
        ProgressConversionNotification,
        HideConversionNotification
    }
}
