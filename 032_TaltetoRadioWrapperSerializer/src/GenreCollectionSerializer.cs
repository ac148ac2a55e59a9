/*
 * Turns a GenreCollection into JSON with Newtonsoft.Json to save it to a file, and rebuilds one
 * from JSON text already read into memory.
 */
using System.IO;

using Talteto.Radio.Commons.Models;
using Newtonsoft.Json;

namespace Talteto.Radio.Wrapper.Serializer
{
    public static class GenreCollectionSerializer
    {
        // Serializer

        public static void SerializeToFile(GenreCollection genreCollection, string serializedFile)
        {
            var result = JsonConvert.SerializeObject(genreCollection);

            // With a null or empty path, the object is still serialized, but nothing is written.
            if (!string.IsNullOrEmpty(serializedFile))
            {
                File.WriteAllText(serializedFile, result);
            }
        }

        public static GenreCollection DeserializeFromString(string data)
        {
            return JsonConvert.DeserializeObject<GenreCollection>(data);
        }
    }
}
