using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using AbCommons.Collections;
using AbLanguage;
using AbLog.Interfaces;
using Talteto.Converter.Commons.Delegates;
using Talteto.Converter.Commons.Interfaces;
using Talteto.Converter.Commons.Models;
using Talteto.Converter.Commons.Naming;
using Talteto.Core.Commons.Models;

namespace Talteto.Converter
{
    /// <summary>
    /// Converts the added songs one after another on its own thread, once started, into the base folder. Before
    /// each conversion the converter gets its settings from ConverterPluginsSettings (keyed by its id) and the
    /// queue's naming scheme. A converted song whose source lay in the cache folder has that source removed.
    /// </summary>
    public class SongConversionQueue
    {
        private readonly BlockingCollection<Tuple<Guid, Song, ISongConverter>> _jobs = new BlockingCollection<Tuple<Guid, Song, ISongConverter>>();
        private readonly IAbLog _log;
        private Thread _worker;

        public SongConversionQueue(IAbLog log, LanguageHelper language)
        {
            _log = log;
        }

        public event SongConversionHandler OnConversionStarted;
        public event SongConversionProgressHandler OnConversionProgress;
        public event SongConversionHandler OnConversionFinished;
        public event SongConversionFailedHandler OnConversionFailed;

        /// <summary>The id of the converter the songs are meant for.</summary>
        public Guid SongConverterId { get; set; }

        public NamingScheme NamingScheme { get; set; }

        public string BaseFolder { get; set; }

        public string CacheFolder { get; set; }

        public SerializableDictionary<string, string> ConverterPluginsSettings { get; set; } = new SerializableDictionary<string, string>();

        public void Start()
        {
            if (_worker != null)
            {
                return;
            }
            _worker = new Thread(Work) { IsBackground = true, Name = "Song conversion" };
            _worker.Start();
        }

        public Guid Add(Song song, ISongConverter converter)
        {
            var id = Guid.NewGuid();
            _jobs.Add(Tuple.Create(id, song, converter));
            return id;
        }

        private void Work()
        {
            foreach (var job in _jobs.GetConsumingEnumerable())
            {
                Convert(job.Item1, job.Item2, job.Item3);
            }
        }

        private void Convert(Guid id, Song song, ISongConverter converter)
        {
            try
            {
                OnConversionStarted?.Invoke(new SongConversionItem(id, song));
                if (ConverterPluginsSettings != null && ConverterPluginsSettings.TryGetValue(converter.Id.ToString(), out var settings))
                {
                    converter.Init(_log, settings);
                }
                if (NamingScheme != null)
                {
                    converter.CurrentNamingScheme = NamingScheme;
                }
                var converted = converter.Convert(song, BaseFolder, CacheFolder,
                    progress => OnConversionProgress?.Invoke(new SongConversionProgressArgs(id, song, progress)));
                if (!string.IsNullOrWhiteSpace(CacheFolder) && IsIn(song.FilePath, CacheFolder))
                {
                    File.Delete(song.FilePath);
                }
                OnConversionFinished?.Invoke(new SongConversionItem(id, converted));
            }
            catch (Exception ex)
            {
                _log?.Error("Conversion of " + song.FilePath + " failed.", ex);
                OnConversionFailed?.Invoke(id, song, ex);
            }
        }

        private static bool IsIn(string file, string folder)
        {
            var full = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(file).StartsWith(full, StringComparison.OrdinalIgnoreCase);
        }
    }
}
