using System;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AbCommons.Helper
{
    /// <summary>
    /// Objects to and from JSON and XML files and XML text. Reading a missing file throws FileNotFoundException.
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

        /// <summary>
        /// Uses the system ANSI code page, both here and in Deserialize. A string from Serialize
        /// only round-trips through Deserialize on a machine with the same code page.
        /// </summary>
        public static string Serialize(object o)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());
            MemoryStream memoryStream = new MemoryStream();
            xmlSerializer.Serialize(memoryStream, o);

            // The stream has to be rewound to 0 after writing, or Read would return nothing.
            memoryStream.Position = 0;
            byte[] data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
            memoryStream.Close();

            return System.Text.Encoding.Default.GetString(data);
        }


        public static object Deserialize(Type type, string xml)
        {
            MemoryStream memoryStream = new MemoryStream();
            byte[] data = System.Text.Encoding.Default.GetBytes(xml);
            memoryStream.Write(data, 0, data.Length);
            memoryStream.Position = 0;

            XmlSerializer xmlSerializer = new XmlSerializer(type);
            object o = xmlSerializer.Deserialize(memoryStream);
            memoryStream.Close();

            return o;

        }
    }
}
