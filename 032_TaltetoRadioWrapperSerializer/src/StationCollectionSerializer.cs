/*
 * Saves a StationCollection as single-line JSON to a file and rebuilds one from JSON text, using
 * Newtonsoft.Json.
 */
using System.IO;

using Talteto.Radio.Commons.Models;

using Newtonsoft.Json;

namespace Talteto.Radio.Wrapper.Serializer
{
    public static class StationCollectionSerializer
    {
        // Serializer

        public static void SerializeToFile(StationCollection stationCollectionList, string serializedFile)
        {
            var result = JsonConvert.SerializeObject(stationCollectionList, Formatting.None);

            // The path is not checked here, unlike the genre version, so a null or empty path
            // makes File.WriteAllText throw.
            File.WriteAllText(serializedFile, result);
        }

        public static StationCollection DeserializeFromString(string data)
        {
            return JsonConvert.DeserializeObject<StationCollection>(data);
        }
    }


}
