using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AbCommons.Models;
using Newtonsoft.Json;
using Talteto.Core.Storage.Services;
using Talteto.Radio.Commons.Models;
using Talteto.Radio.Wrapper.Serializer;

namespace Talteto.Radio.Factories
{
    /// <summary>
    /// Loads the stations and their countries from the station directory. The last station list is kept in
    /// "stations.json" beside the storage file and stands in while the directory can't be reached.
    /// </summary>
    public static class StationCollectionFactory
    {
        public const string CacheFileName = "stations.json";

        public static Task<StationCollection> GetStations(AppInformation appInformation, CultureInfo cultureInfo, IStorageService storageService)
        {
            return Task.Run(() =>
            {
                var cacheFile = storageService == null ? null
                    : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(storageService.FilePath)), CacheFileName);
                try
                {
                    var stations = StationCollectionSerializer.DeserializeFromString(
                        StationDirectory.Download("stations", appInformation, cultureInfo));
                    if (cacheFile != null && stations != null)
                    {
                        StationCollectionSerializer.SerializeToFile(stations, cacheFile);
                    }
                    return stations;
                }
                catch (Exception) when (cacheFile != null && File.Exists(cacheFile))
                {
                    return StationCollectionSerializer.DeserializeFromString(File.ReadAllText(cacheFile));
                }
            });
        }

        public static Task<StationCountryCollection> GetStationCountries(AppInformation appInformation, CultureInfo cultureInfo)
        {
            return Task.Run(() => JsonConvert.DeserializeObject<StationCountryCollection>(
                StationDirectory.Download("countries", appInformation, cultureInfo)));
        }
    }
}
