using System;
using System.IO;
using System.Windows;
using AbLanguage;
using AbLog.Interfaces;
using Newtonsoft.Json;
using Talteto.Converter.Commons.Interfaces;
using Talteto.Converter.Commons.Models;
using Talteto.Converter.Commons.Naming;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter.Mp3
{
    /// <summary>
    /// Converts songs into MP3 files at the current quality, tagged with artist and title. The file is written
    /// in the work folder first and moved into the target folder when done; a name already taken gets " (2)",
    /// " (3)" ...
    /// </summary>
    public class Mp3SongConverter : ISongConverter
    {
        private IAbLog _log;

        public Mp3SongConverter(Application application, LanguageHelper language)
        {
        }

        public Guid Id { get; } = new Guid("0C1F6E4B-6A55-4C41-9E49-2B1C5F0D7A31");

        public string FileExtension => ".mp3";

        public NamingScheme CurrentNamingScheme { get; set; } = new NamingScheme(0, "default",
            new System.Collections.Generic.List<NamingFeaturesFlags> { NamingFeaturesFlags.ArtistBeforeTitle });

        public SongConversionQuality CurrentSongConversionQuality { get; set; } = new SongConversionQuality("192", "192");

        public void Init(IAbLog log, string settings)
        {
            _log = log;
            if (!string.IsNullOrWhiteSpace(settings))
            {
                CurrentSongConversionQuality = JsonConvert.DeserializeObject<SongConversionQuality>(settings);
            }
        }

        public SerializedConverterSettings GetSerializedSettings()
        {
            return new SerializedConverterSettings(Id, JsonConvert.SerializeObject(CurrentSongConversionQuality));
        }

        public Song Convert(Song song, string targetFolder, string workFolder, Action<double> progress)
        {
            Directory.CreateDirectory(targetFolder);
            var work = Path.Combine(string.IsNullOrWhiteSpace(workFolder) ? Path.GetTempPath() : workFolder, Guid.NewGuid() + FileExtension);
            Directory.CreateDirectory(Path.GetDirectoryName(work));
            Mp3Encoder.Encode(song.FilePath, work, CurrentSongConversionQuality.Bitrate, progress);
            WriteTags(work, song);

            var name = CurrentNamingScheme.GetFileName(song);
            var target = Path.Combine(targetFolder, name + FileExtension);
            for (var number = 2; File.Exists(target); number++)
            {
                target = Path.Combine(targetFolder, $"{name} ({number}){FileExtension}");
            }
            File.Move(work, target);
            return new Song { Id = song.Id, Artist = song.Artist, Title = song.Title, FilePath = target };
        }

        private void WriteTags(string path, Song song)
        {
            try
            {
                using (var file = TagLib.File.Create(path, "audio/mpeg", TagLib.ReadStyle.None))
                {
                    file.Tag.Performers = string.IsNullOrEmpty(song.Artist) ? new string[0] : new[] { song.Artist };
                    file.Tag.Title = song.Title;
                    file.Save();
                }
            }
            catch (Exception ex)
            {
                _log?.Warn("Could not tag " + path, ex);
            }
        }
    }
}
