/*
 * Streams radio stations through a RadioPlayer, plays stored recordings through a TaltetoPlayer,
 * records the live stream with a RadioRecorder, and hands finished recordings to a conversion
 * queue that writes MP3 files into the library folder. Other view models reach it only through the
 * mediator tokens registered in the constructor, and it answers with mediator notifications such
 * as StationConnected, RecordingStarted or the conversion notifications. Stream bytes go from the
 * player's OnDataAvailable event straight into the recorder. During a recording, each new song the
 * player reports adds a track to the current cue sheet. When a recording finishes, its cue sheet
 * is stored under a new Guid that also becomes the song Id, so the sheet can be found again and
 * saved beside the MP3 once conversion ends.
 */
using AbCommons.Collections;
using AbCommons.ViewModels;
using AbDefault;
using AbLog.Interfaces;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using BeatStar.Gui.Interfaces;
using BeatStar.Gui.Patterns;
using BeatStar.Gui.Patterns.Interfaces;
using BeatStar.Gui.Services.Interfaces;
using Talteto.Converter;
using Talteto.Converter.Commons.Delegates;
using Talteto.Converter.Commons.Interfaces;
using Talteto.Converter.Commons.Naming;
using Talteto.Converter.Commons.Models;
using Talteto.Converter.Mp3;
using Talteto.Core.Commons.Models;
using Talteto.Core.Player;
using Talteto.Core.Player.Delegates;
using Talteto.Core.Storage;
using Talteto.Core.Library;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Indexing;
using Talteto.Radio.Playback;
using Talteto.Radio.Playback.Enums;
using Talteto.Radio.Playback.Interfaces;
using Talteto.Radio.Recording;
using Talteto.Radio.Recording.Interfaces;
using BeatStar.Gui.Helper;

namespace BeatStar.Gui.ViewModel.ViewModels.ContentViewModels
{
    /// <summary>
    /// Both players share one volume: every path that sets or reads the radio volume also copies it
    /// to the local TaltetoPlayer.
    /// </summary>
    public class PlayerViewModel : BaseViewModel, IBeatStarViewModel
    {
		/// <summary>
		/// Replaced on the UI thread by ChangeBackground each time the background timer fires.
		/// </summary>
		private BitmapImage _backgroundImage;
		public BitmapImage BackgroundImage
		{
			get { return _backgroundImage; }
			set { SetProperty(ref _backgroundImage, value); }
		}

        private IAbLog _log;
        private IMediator _mediator;
        private IRadioPlayer _radioPlayer;
        private TaltetoPlayer _taltetoPlayer;
        private IRadioRecorder _radioRecorder;
        /// <summary>
        /// Set both when a connect is requested and when the player reports Connected;
        /// StopAllPlayback resets it to null.
        /// </summary>
        private Station _currentStation;
        /// <summary>
        /// The stored recording being played back by the local player, not the stream being
        /// recorded.
        /// </summary>
        private Song _currentRecording;

        private string _cacheFolder;
        public string CacheFolder
        {
            get { return _cacheFolder; }
            set { SetProperty(ref _cacheFolder, value); }
        }

        /// <summary>
        /// Cue sheet of the recording in progress; StartRecording and RecordingFinished each
        /// replace it with a fresh one.
        /// </summary>
        private CueSheet _cueSheet;
        /// <summary>
        /// Finished sheets keyed by the Guid assigned in RecordingFinished, which is also the Id of
        /// the song sent for conversion.
        /// </summary>
        private Dictionary<Guid, CueSheet> _cueSheets;
        /// <summary>
        /// Number of the next cue track; reset to 1 when a recording starts or finishes.
        /// </summary>
        private int _trackCounter;
        /// <summary>
        /// Latest song reported by the radio player; StartRecording uses it for the first track.
        /// </summary>
        private Song _currentSong;

        private Mp3SongConverter _converter;
		private Timer _backgroundTimer;
        private SongConversionQueue _songConversionQueue;
        private NamingScheme _namingScheme;
        /// <summary>
        /// Previous recorder duration, kept only to throttle DurationTime notifications.
        /// </summary>
        private TimeSpan _lastTimeSpan;
        private StreamState _lastStreamState;

        private string _libraryFolder;
        public string LibraryFolder
        {
            get { return _libraryFolder; }
            set { SetProperty(ref _libraryFolder, value); }
        }
  
        private string _durationTime;
        public string DurationTime
        {
            get { return _durationTime; }
            set { SetProperty(ref _durationTime, value); }
        }

        /// <summary>
        /// Raised with (position, length) of the local player; the empty default handler means
        /// Invoke never meets a null delegate.
        /// </summary>
        public event Action<double, double> OnPositionResponse = (e, i) => { };

		public PlayerViewModel(IAbLog log, IMediator mediator, string _cacheFolder, string _libraryFolder)
        {
            _log = log;
            _mediator = mediator;
            this.CacheFolder = _cacheFolder;
            this.LibraryFolder = _libraryFolder;

            _cueSheet = new CueSheet();
            _cueSheets = new Dictionary<Guid, CueSheet>();

			// Due time zero makes the first callback run at once; after that it runs every five
			// minutes on a thread-pool thread.
			_backgroundTimer = new Timer(new TimerCallback(ChangeBackground), null, TimeSpan.Zero, TimeSpan.FromMinutes(5));

			// Sets the first image synchronously, because the timer's update reaches the UI thread
			// only later through the dispatcher.
			BackgroundImage = new BitmapImage(new Uri(PlayerBackgroundImageHelper.GetTimeBasedBackgroundImageUri()));

			// Init RadioRecorder
			_radioRecorder = new RadioRecorder();
            _radioRecorder.OnRecordingFinished += _radioRecorder_RecordingFinished;
            // The recorder's temp folder is copied once here; later changes to CacheFolder do not
            // reach it.
            _radioRecorder.TempFolder = CacheFolder;
            _radioRecorder.OnDurationProgress += _radioRecorder_OnDurationProgress;

            // Init RadioPlayer
            _radioPlayer = new RadioPlayer();
            _radioPlayer.Connected += _radioPlayer_Connected;
            _radioPlayer.OnNewSong += _radioPlayer_CurrentSong;
            _radioPlayer.OnPlayFaulted += _radioPlayer_OnPlayFaulted;
            _radioPlayer.OnProbingFaulted += _radioPlayer_OnProbingFaulted;
            _radioPlayer.OnDataAvailable += _radioPlayer_OnDataAvailable;
            _radioPlayer.StreamStateChanged += _radioPlayer_StreamStateChanged;

            // Init local song and recording player
            _taltetoPlayer = new TaltetoPlayer(_log);
            _taltetoPlayer.OnPlaybackStopped += _taltetoPlayer_OnPlaybackStopped;

            _mediator.Register(MediatorToken.StationConnecting, ConnectStation);
            _mediator.Register(MediatorToken.SetVolume, SetVolume);
            _mediator.Register(MediatorToken.GetVolume, GetVolume);
            _mediator.Register(MediatorToken.StartRecording, StartRecording);
            _mediator.Register(MediatorToken.StopRecording, StopRecording);
            _mediator.Register(MediatorToken.StopRecordingPlayback, StopRecordingPlayback);
            _mediator.Register(MediatorToken.ApplicationShutdown, ApplicationShutdown);
            _mediator.Register(MediatorToken.PlayPauseCommand, PlayPauseStation);
            _mediator.Register(MediatorToken.PlayRecording, PlayRecording);
            _mediator.Register(MediatorToken.StreamStateChanged, StreamStateChanged);
            _mediator.Register(MediatorToken.StopAllPlayback, StopAllPlayback);

            _lastStreamState = StreamState.Unknown;

            // Init Converter
            _namingScheme = new NamingScheme(
                1,
                "test",
                new List<NamingFeaturesFlags>()
                {
                    NamingFeaturesFlags.ArtistBeforeTitle,
                    NamingFeaturesFlags.MoveArtistBehindTitle
                });

            // Converter output is fixed at 192/192 quality and uses the same naming scheme as the
            // queue.
            _converter = new Mp3SongConverter(Application.Current, AbstractApplication.Language);
            _converter.CurrentNamingScheme = _namingScheme;
            _converter.CurrentSongConversionQuality = new SongConversionQuality("192", "192");
            _converter.Init(_log, "");

            _songConversionQueue = new SongConversionQueue(_log, AbstractApplication.Language);
            _songConversionQueue.OnConversionStarted += OnConversionStarted;
            _songConversionQueue.OnConversionProgress += OnConversionProgress;
            _songConversionQueue.OnConversionFinished += OnConversionFinished;
            _songConversionQueue.OnConversionFailed += OnConversionFailed;
            _songConversionQueue.SongConverterId = _converter.Id;
            _songConversionQueue.NamingScheme = _namingScheme;
            _songConversionQueue.BaseFolder = LibraryFolder;
            _songConversionQueue.CacheFolder = CacheFolder;
            // The queue receives the converter's serialized settings keyed by its plugin id,
            // matching SongConverterId set above.
            SerializableDictionary<string, string> converterPluginsSettings = new SerializableDictionary<string, string>();
            converterPluginsSettings.Add(_converter.GetSerializedSettings().PluginId.ToString(), _converter.GetSerializedSettings().Settings);
            _songConversionQueue.ConverterPluginsSettings = converterPluginsSettings;
            // Started only after every queue property is assigned.
            _songConversionQueue.Start();
        }

        /// <summary>
        /// Builds an item from the same id and song, so listeners can hide the notification that
        /// OnConversionStarted showed.
        /// </summary>
        private void OnConversionFailed(Guid id, Song song, Exception ex)
        {
            SongConversionItem songConversionItem = new SongConversionItem(id, song);
            _mediator.NotifyColleagues(MediatorToken.HideConversionNotification, songConversionItem);
            _log?.Debug("Failed: " + songConversionItem.Id);
        }

        /// <summary>
        /// The cast throws if the mediator delivers anything other than a StreamState.
        /// </summary>
        private void StreamStateChanged(object obj)
        {
            var streamState = (StreamState)obj;
            _lastStreamState = streamState;
        }

        private void StopRecordingPlayback(object obj)
        {
            StopAllPlayback();
        }

        private void _taltetoPlayer_OnPlaybackStopped(PlaybackStoppedEventArgs e)
        {
            _mediator.NotifyColleagues(MediatorToken.RecordingStopped, _currentRecording);
        }

        /// <summary>
        /// Answers only while a recording is loaded and the local player is not stopped; otherwise
        /// no event is raised.
        /// </summary>
        internal void RequestPositionEvent()
        {
            if (_currentRecording != null)
            {
                if (_taltetoPlayer.GetCurrentPlaybackState() != CSCore.SoundOut.PlaybackState.Stopped)
                {
                    double position = _taltetoPlayer.SongPosition;
                    double length = _taltetoPlayer.SongLength;
                    OnPositionResponse.Invoke(position, length);
                }
            }
        }

        /// <summary>
        /// Clamps the request to the song length, e.g. 300 with length 240 becomes 240, then rounds
        /// to int (Convert.ToInt32 rounds 12.5 to 12) and reports back the position the player
        /// actually took.
        /// </summary>
        internal void SetPositionEvent(double obj)
        {
            double position = obj;

            if (_currentRecording != null)
            {
                if (_taltetoPlayer.GetCurrentPlaybackState() != CSCore.SoundOut.PlaybackState.Stopped)
                {
                    if (position > _taltetoPlayer.SongLength)
                    {
                        position = _taltetoPlayer.SongLength;
                    }
                    _taltetoPlayer.SongPosition = Convert.ToInt32(position);
                    OnPositionResponse.Invoke(_taltetoPlayer.SongPosition, _taltetoPlayer.SongLength);
                }
            }
        }

        /// <summary>
        /// Ignores anything that is not a Song; stops the radio and any earlier recording first,
        /// then plays with the radio's volume.
        /// </summary>
        private void PlayRecording(object obj)
        {
            if (!(obj is Song song))
            {
                return;
            }

            StopAllPlayback();

            this._currentRecording = song;
            _taltetoPlayer.Load(song);
            _taltetoPlayer.Volume = _radioPlayer.Volume;
            _taltetoPlayer.Play();

            _mediator.NotifyColleagues(MediatorToken.RecordingStarted, this._currentRecording);
        }

        /// <summary>
        /// Each branch stops its player, notifies with the current object, and only then clears it,
        /// so listeners receive the station or song that was stopped. The optional parameter lets
        /// the method serve both as a mediator callback and as a direct call.
        /// </summary>
        private void StopAllPlayback(object obj = null)
        {
            if (_currentStation != null)
            {
                _radioPlayer.Stop();
                _mediator.NotifyColleagues(MediatorToken.StationDisconnected, this._currentStation);
                _currentStation = null;
            }

            if (_currentRecording != null)
            {
                _taltetoPlayer.Stop();
                _mediator.NotifyColleagues(MediatorToken.RecordingStopped, this._currentRecording);
                _currentRecording = null;
            }
        }

        /// <summary>
        /// Despite the token name this never resumes anything: it stops all playback and ends an
        /// active recording.
        /// </summary>
        private void PlayPauseStation(object obj)
        {
            StopAllPlayback();

            if (_radioRecorder != null && _radioRecorder.IsRecording)
            {
                _radioRecorder.Stop();
            }
        }

        private void _radioPlayer_StreamStateChanged(StreamState obj)
        {
            _mediator.NotifyColleagues(MediatorToken.StreamStateChanged, obj);
        }

        /// <summary>
        /// Notifies only when the seconds component changes, e.g. 1950 ms then 2010 ms moves from 1
        /// to 2 and sends 2010; the raw millisecond value is sent, not the TimeSpan.
        /// </summary>
        private void _radioRecorder_OnDurationProgress(double obj)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(obj);

            if (_lastTimeSpan.Seconds != timeSpan.Seconds)
            {
                _mediator.NotifyColleagues(MediatorToken.DurationTime, obj);
            }

            _lastTimeSpan = timeSpan;
        }


        /// <summary>
        /// The cue file is written before the notification is hidden.
        /// </summary>
        private void OnConversionFinished(SongConversionItem songConversionItem)
        {
            SaveCueFile(songConversionItem.Song);

            _mediator.NotifyColleagues(MediatorToken.HideConversionNotification, songConversionItem);
            _log?.Debug("Finished: " + songConversionItem.Id);
        }

        /// <summary>
        /// Only songs that came from a recording have a stored sheet; the cue file takes the MP3
        /// path with a .cue extension and refers to the audio by file name only. The dictionary
        /// entry is kept after saving.
        /// </summary>
        private void SaveCueFile(Song song)
        {
            if (_cueSheets.ContainsKey(song.Id))
            {
                CueSheet cueSheet = _cueSheets[song.Id];

                for (int i = 0; i < cueSheet.Tracks.Length; i++)
                {
                    cueSheet.Tracks[0].DataFile = new AudioFile(Path.GetFileName(song.FilePath), "MP3");
                }

                cueSheet.SaveCue(Path.ChangeExtension(song.FilePath, ".cue"));
            }
        }

        private void OnConversionProgress(SongConversionProgressArgs args)
        {
            _mediator.NotifyColleagues(MediatorToken.ProgressConversionNotification, args);
            _log?.Debug("Progress: " + args.Id);
        }

        private void OnConversionStarted(SongConversionItem songConversionItem)
        {
            _mediator.NotifyColleagues(MediatorToken.ShowConversionNotification, songConversionItem);
            _log?.Debug("Show: " + songConversionItem.Id);
        }

		/// <summary>
		/// The timer callback runs off the UI thread, so the new image is created and assigned
		/// through the application dispatcher.
		/// </summary>
		private void  ChangeBackground(object state)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(() => {
				BackgroundImage = new BitmapImage(new Uri(PlayerBackgroundImageHelper.GetTimeBasedBackgroundImageUri()));
            }));
		}


        /// <summary>
        /// Stops and disposes both players; later mediator calls that reach them would act on
        /// disposed objects.
        /// </summary>
        private void ApplicationShutdown(object obj)
        {
            if (_radioPlayer != null)
            {
                _radioPlayer.Stop();
                _radioPlayer.Dispose();
            }

            if (_taltetoPlayer != null)
            {
                _taltetoPlayer.Dispose();
            }
        }

        private void StopRecording(object obj)
        {
            if (_radioRecorder != null && _radioRecorder.IsRecording)
            {
                _radioRecorder.Stop();
            }
        }

        /// <summary>
        /// Starts a fresh cue sheet titled with the station name. Its first track comes from the
        /// current song, with indexes 00 and 01 at 00:00:00, which leaves the counter at 2. The
        /// recorder takes the player's wave format before Record, so the written bytes are
        /// described correctly.
        /// </summary>
        private void StartRecording(object obj)
        {
            this._trackCounter = 1;
            this._cueSheet = new CueSheet();
            _cueSheet.Title = this._currentStation.Name;
            _cueSheet.Performer = this._currentStation.Name;

            var track = new Track(_trackCounter, DataType.Audio);
            track.Title = this._currentSong.Title;
            track.Performer = this._currentSong.Artist;
            track.AddIndex(0, 0, 0, 0);
            track.AddIndex(1, 0, 0, 0);
            _cueSheet.AddTrack(track);
            _trackCounter++;

            this._radioRecorder.SetWaveFormat(_radioPlayer.WaveFormat);
            this._radioRecorder.Record(this._currentStation);
            _mediator.NotifyColleagues(MediatorToken.RecordingStarted, this._currentStation);
        }

        /// <summary>
        /// Copies the radio volume to the local player before answering, so the two stay equal.
        /// </summary>
        private void GetVolume(object obj)
        {
            _taltetoPlayer.Volume = _radioPlayer.Volume;
            _mediator.NotifyColleagues(MediatorToken.GetVolumeResponse, _radioPlayer.Volume);
        }

        /// <summary>
        /// A null value is ignored; otherwise the same integer goes to both players and the radio's
        /// volume is sent back.
        /// </summary>
        private void SetVolume(object obj)
        {
            if (obj == null)
            {
                return;
            }
            
            _radioPlayer.Volume = Convert.ToInt32(obj);
            _taltetoPlayer.Volume = Convert.ToInt32(obj);
            _mediator.NotifyColleagues(MediatorToken.SetVolumeResponse, _radioPlayer.Volume);
        }

        /// <summary>
        /// Flatten unwraps nested AggregateExceptions so that each inner fault is logged on its
        /// own.
        /// </summary>
        private void _radioPlayer_OnProbingFaulted(AggregateException obj)
        {
            foreach (Exception ex in obj.Flatten().InnerExceptions)
            {
                _log?.Error("Error while probing data.", ex);
            }
        }

        private void _radioPlayer_OnPlayFaulted(AggregateException obj)
        {
            foreach (Exception ex in obj.Flatten().InnerExceptions)
            {
                _log?.Error("Error while playing data.", ex);
            }
        }

        /// <summary>
        /// Attaches the in-progress cue sheet to the event, stores it under a new Guid, and builds
        /// a song whose artist is the station name and whose title is the current local time.
        /// RecordingStopped is sent with the station before the song is queued for conversion.
        /// </summary>
        private void _radioRecorder_RecordingFinished(Talteto.Radio.Recording.Events.RecordingFinishedEventArgs obj)
        {
            this._trackCounter = 1;
            obj.CueSheet = this._cueSheet;
            obj.Id = Guid.NewGuid();
            this._cueSheets.Add(obj.Id, obj.CueSheet);
            this._cueSheet = new CueSheet();

            Song song = new Song();
            song.Artist = obj.CurrentStation.Name;
            song.Title = DateTime.Now.ToString();
            song.FilePath = obj.RecordingFilePath;
            song.Id = obj.Id;

            _mediator.NotifyColleagues(MediatorToken.RecordingStopped, obj.CurrentStation);
            this.ConvertSong(song);
        }

        /// <summary>
        /// Every stream chunk is handed to the recorder with the same offset and count, whether or
        /// not a recording is running.
        /// </summary>
        private void _radioPlayer_OnDataAvailable(byte[] data, int offset, int count)
        {
            _radioRecorder.Write(data, offset, count);
        }

        /// <summary>
        /// While recording, each new song becomes a cue track whose index 01 is the recording
        /// duration so far. For example, 125520 ms gives 2 whole minutes, 5 seconds and 520 / 13 =
        /// 40 frames, so index 02:05:40.
        /// </summary>
        private void _radioPlayer_CurrentSong(Song obj)
        {
            this._currentSong = obj;
            
            if (_radioRecorder.IsRecording)
            {
                var track = new Track(_trackCounter, DataType.Audio);

                TimeSpan timespan = TimeSpan.FromMilliseconds(_radioRecorder.RecordingDuration);
                int frames = (timespan.Milliseconds / 13);

                track.Title = obj.Title;
                track.Performer = obj.Artist;
                track.AddIndex(1, (int)timespan.TotalMinutes, timespan.Seconds, frames);

                _cueSheet.AddTrack(track);
                _trackCounter++;
            }

            _mediator.NotifyColleagues(MediatorToken.NewSong, obj);
        }

		/// <summary>
		/// A new connection ends any recording still running, because its data came from the
		/// previous stream.
		/// </summary>
		private void _radioPlayer_Connected(Station obj)
        {
            this._currentStation = obj;
            this.StopRecording(obj);

            // Set the volume for the indentified player, reason
            // for this is that we force the volume to be the one
            // of the "main" player
            _taltetoPlayer.Volume = _radioPlayer.Volume;

            _mediator.NotifyColleagues(MediatorToken.StationConnected, obj);
            _mediator.NotifyColleagues(MediatorToken.GetVolumeResponse, _radioPlayer.Volume);
        }

        /// <summary>
        /// Non-Station arguments are ignored. Playback of a recording is not stopped here, and
        /// StationConnected follows later from the player's Connected event.
        /// </summary>
        private void ConnectStation(object obj)
        {
            var station = obj as Station;
            if (station == null)
            {
                return;
            }

            this._currentStation = station;

            _radioPlayer.Load(_currentStation);
            _radioPlayer.Play();
        }

        /// <summary>
        /// Null songs are logged and dropped; all others are queued with the single shared
        /// converter.
        /// </summary>
        private void ConvertSong(Song song)
        {
            _log?.Debug("Got new song for conversion.");
            if (song == null)
            {
                _log?.Debug("Object was null, returning.");
                return;
            }

            _songConversionQueue.Add(song, _converter);
        }

        public void SetLanguage(params string[] languageItems)
        {
        }
    }
}
