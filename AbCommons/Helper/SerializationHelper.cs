using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AbCommons.Helper
{
    /// <summary>
    /// Objects to and from JSON and XML files. Reading a missing file throws FileNotFoundException.
    /// </summary>
    public static class SerializationHelper
    {
        public static void JsonSerializeToFile(object value, string filePath)
        {
            string folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filePath, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        public static T JsonDeserializeFromFile<T>(string filePath)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
        }

        public static T XmlDeserializeFromFile<T>(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
