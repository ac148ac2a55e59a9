using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AbCommons.Models;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Wrapper.Serializer;

namespace Talteto.Radio.Factories
{
    /// <summary>
    /// Loads the genres: from "genres.json" in the cache folder when it is there, else from the station
    /// directory, keeping them there for the next time.
    /// </summary>
    public static class GenreCollectionFactory
    {
        public const string CacheFileName = "genres.json";

        public static Task<GenreCollection> GetGenres(AppInformation appInformation, CultureInfo cultureInfo, string cacheFolder)
        {
            return Task.Run(() =>
            {
                var cacheFile = string.IsNullOrWhiteSpace(cacheFolder) ? null : Path.Combine(cacheFolder, CacheFileName);
                if (cacheFile != null && File.Exists(cacheFile))
                {
                    return GenreCollectionSerializer.DeserializeFromString(File.ReadAllText(cacheFile));
                }
                var genres = GenreCollectionSerializer.DeserializeFromString(
                    StationDirectory.Download("genres", appInformation, cultureInfo));
                if (cacheFile != null && genres != null)
                {
                    Directory.CreateDirectory(cacheFolder);
                    GenreCollectionSerializer.SerializeToFile(genres, cacheFile);
                }
                return genres;
            });
        }

        /// <summary>
        /// Drops the kept genres, so that the next GetGenres loads them from the directory.
        /// </summary>
        public static void ForceRefresh(string cachePath)
        {
            if (string.IsNullOrWhiteSpace(cachePath))
            {
                return;
            }
            var cacheFile = Path.Combine(cachePath, CacheFileName);
            if (File.Exists(cacheFile))
            {
                File.Delete(cacheFile);
            }
        }
    }
}
