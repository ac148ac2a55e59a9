using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AbCommons.Models;
using Talteto.Converter.Commons.Naming;
using Talteto.Core.Commons.Models;
using Talteto.Core.Library.Repositories;
using Talteto.Core.Storage;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Factories;
using Talteto.Radio.Indexing;
using Talteto.Radio.Playback;
using Talteto.Radio.Recording;
using Talteto.Radio.Recording.Events;
using Talteto.Radio.Wrapper.Serializer;
using Xunit;
using Server = RadioDirectoryServer.RadioDirectoryServer;

namespace TaltetoRadio.Tests
{
    public class RadioTests : IDisposable
    {
        private const string Pop = "3b0c7f52-5a2e-4f7a-9d61-0f7c2c4a1e01";
        private const string Jazz = "3b0c7f52-5a2e-4f7a-9d61-0f7c2c4a1e02";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "TaltetoRadioTests-" + Guid.NewGuid());
        private readonly Server _server;
        private readonly AppInformation _app = new AppInformation { AppName = "BeatStar", Version = 1.0 };

        public RadioTests()
        {
            Directory.CreateDirectory(_folder);
            var data = Path.Combine(_folder, "directory.json");
            File.WriteAllText(data, "{ 'SongSeconds': 600, 'Genres': [ { 'Id': '" + Pop + "', 'Name': 'Pop' }, { 'Id': '" + Jazz + "', 'Name': 'Jazz' } ],"
                + " 'Stations': [ { 'Id': '9e5d2b1a-0c44-4a1e-8b7e-2d3f4a5b6c01', 'Name': 'Pop One', 'CountryCode': 'DE', 'GenreIds': [ '" + Pop + "' ],"
                + " 'Songs': [ 'The Examples - Summer Song' ] },"
                + " { 'Id': '9e5d2b1a-0c44-4a1e-8b7e-2d3f4a5b6c02', 'Name': 'Jazz Lounge', 'CountryCode': 'AT', 'GenreIds': [ '" + Jazz + "' ] } ] }");
            _server = new Server(0, data);
            Environment.SetEnvironmentVariable(StationDirectory.UrlSetting, _server.Url);
        }

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable(StationDirectory.UrlSetting, null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Factories_load_the_directory_and_fall_back_to_the_cache()
        {
            var storage = new StorageService(Path.Combine(_folder, "radio.db"));
            var english = CultureInfo.GetCultureInfo("en-US");

            var stations = StationCollectionFactory.GetStations(_app, english, storage).Result.Stations;
            var genres = GenreCollectionFactory.GetGenres(_app, english, _folder).Result.Genres;
            var countries = StationCollectionFactory.GetStationCountries(_app, english).Result.StationCountries;

            Assert.Equal(new[] { "Pop One", "Jazz Lounge" }, stations.Select(s => s.Name));
            Assert.Equal("The Examples", stations[0].CurrentArtist);
            Assert.Equal("Summer Song", stations[0].CurrentTitle);
            Assert.Equal(new[] { Guid.Parse(Pop) }, stations[0].GenreIds);
            Assert.StartsWith(_server.Url + "stream/", stations[0].StreamUrl);
            Assert.Equal(new[] { "Pop", "Jazz" }, genres.Select(g => g.Name));
            Assert.Equal(new[] { "", "DE", "AT" }, countries.Select(c => c.CountryCode));
            Assert.Equal(new StationCountry { CountryCode = "de" }, countries[1]);

            _server.Dispose();
            var cached = StationCollectionFactory.GetStations(_app, english, storage).Result.Stations;
            Assert.Equal(stations.Select(s => s.Id), cached.Select(s => s.Id));
            Assert.Equal(stations.SelectMany(s => s.GenreIds), cached.SelectMany(s => s.GenreIds));
            Assert.Equal(new[] { "Pop", "Jazz" }, GenreCollectionFactory.GetGenres(_app, english, _folder).Result.Genres.Select(g => g.Name));
            GenreCollectionFactory.ForceRefresh(_folder);
            Assert.ThrowsAny<Exception>(() => GenreCollectionFactory.GetGenres(_app, english, _folder).Result);
        }

        [Fact]
        public void Recorder_writes_the_received_stream_to_a_file()
        {
            var station = StationCollectionFactory.GetStations(_app, CultureInfo.InvariantCulture, null).Result.Stations[0];
            var player = new RadioPlayer();
            var recorder = new RadioRecorder { TempFolder = _folder };
            var songs = new List<Song>();
            var connected = new ManualResetEventSlim();
            RecordingFinishedEventArgs finished = null;
            player.Connected += s => connected.Set();
            player.OnNewSong += songs.Add;
            player.OnDataAvailable += recorder.Write;
            recorder.OnRecordingFinished += e => finished = e;

            player.Load(station);
            player.Play();
            Assert.True(connected.Wait(5000));
            recorder.SetWaveFormat(player.WaveFormat);
            recorder.Record(station);
            Assert.True(recorder.IsRecording);
            SpinWait.SpinUntil(() => songs.Count > 0 && recorder.RecordingDuration > 1000, 10000);
            recorder.Stop();
            player.Stop();

            Assert.Equal("Summer Song", songs[0].Title);
            Assert.Equal("The Examples", songs[0].Artist);
            Assert.False(recorder.IsRecording);
            Assert.Same(station, finished.CurrentStation);
            var bytes = File.ReadAllBytes(finished.RecordingFilePath);
            Assert.Equal(finished.Duration, bytes.Length * 1000.0 / 16000, 3);
            Assert.True(bytes.Length > 16000);
            Assert.Equal(0xFF, bytes[0]);
            Assert.DoesNotContain((byte)'\'', bytes);

            var cue = new CueSheet { Title = station.Name, Performer = station.Name };
            cue.AddTrack(new Track(1, DataType.Audio) { Title = songs[0].Title, Performer = songs[0].Artist });
            cue.Tracks[0].AddIndex(1, 0, 0, 0);
            cue.AddTrack(new Track(2, DataType.Audio) { Title = "Next" });
            cue.Tracks[1].AddIndex(1, 2, 5, 40);
            cue.Tracks[0].DataFile = new AudioFile(Path.GetFileName(finished.RecordingFilePath), "MP3");
            cue.SaveCue(Path.ChangeExtension(finished.RecordingFilePath, ".cue"));
            Assert.Equal("PERFORMER \"Pop One\"\nTITLE \"Pop One\"\nFILE \"" + Path.GetFileName(finished.RecordingFilePath) + "\" MP3\n"
                + "  TRACK 01 AUDIO\n    TITLE \"Summer Song\"\n    PERFORMER \"The Examples\"\n    INDEX 01 00:00:00\n"
                + "  TRACK 02 AUDIO\n    TITLE \"Next\"\n    INDEX 01 02:05:40\n",
                File.ReadAllText(Path.ChangeExtension(finished.RecordingFilePath, ".cue")).Replace("\r\n", "\n"));
        }

        [Fact]
        public void Library_lists_the_songs_named_by_the_naming_scheme()
        {
            var scheme = new NamingScheme(1, "test", new List<NamingFeaturesFlags> { NamingFeaturesFlags.ArtistBeforeTitle, NamingFeaturesFlags.MoveArtistBehindTitle });
            var name = scheme.GetFileName(new Song { Artist = "Jane feat. John", Title = "Night: Drive" });
            Directory.CreateDirectory(Path.Combine(_folder, "2024"));
            File.WriteAllBytes(Path.Combine(_folder, "2024", name + ".mp3"), new byte[0]);
            File.WriteAllText(Path.Combine(_folder, "2024", name + ".cue"), "");

            var song = new FileSystemSongRepository().GetSongs(_folder, new[] { ".mp3" }).Single();

            Assert.Equal("Jane - Night_ Drive (feat. John)", name);
            Assert.Equal("Jane", song.Artist);
            Assert.Equal("Night_ Drive (feat. John)", song.Title);
            Assert.Equal("Title - Artist", new NamingScheme(2, "", null).GetFileName(new Song { Artist = "Artist", Title = "Title" }));
        }

        [Fact]
        public void Storage_keeps_favourites_by_id()
        {
            var storage = new StorageService(Path.Combine(_folder, "db", "radio.db"));
            var station = new Station { Id = Guid.NewGuid(), Name = "Mine", StreamUrl = "http://127.0.0.1/stream" };
            storage.Insert("favourites", station);
            storage.Insert("favourites", new Station { Id = Guid.NewGuid(), Name = "Other" });

            Assert.True(storage.Exists<Station>("favourites", p => p.Id == station.Id));
            Assert.Equal("http://127.0.0.1/stream", storage.GetAllItems<Station>("favourites").Single(s => s.Id == station.Id).StreamUrl);
            storage.Delete<Station>("favourites", p => p.Id == station.Id);
            Assert.False(storage.Exists<Station>("favourites", p => p.Id == station.Id));
            Assert.Single(storage.GetAllItems<Station>("favourites"));
            Assert.Empty(storage.GetAllItems<Station>("customStations"));
        }

        [Fact]
        public void Serializers_write_one_line_and_skip_or_refuse_an_empty_path()
        {
            var stationFile = Path.Combine(_folder, "stations.json");
            var stations = new StationCollection { Stations = { new Station { Id = Guid.NewGuid(), Name = "A" } } };
            StationCollectionSerializer.SerializeToFile(stations, stationFile);

            Assert.DoesNotContain("\n", File.ReadAllText(stationFile));
            GenreCollectionSerializer.SerializeToFile(new GenreCollection(), "");
            Assert.ThrowsAny<ArgumentException>(() => StationCollectionSerializer.SerializeToFile(stations, ""));
        }
    }
}
