/*
 * Adapts Json.NET to RestSharp's ISerializer so request bodies are written as indented JSON with
 * double quotes and reported as application/json. The settings come either from a serializer built
 * in the parameterless constructor or from one the caller passes in.
 */
using System.IO;
using Newtonsoft.Json;
using RestSharp.Serializers;

namespace JalneLin.JsonWrapper
{
    class JsonNetSerializerWrapper : ISerializer
    {
        private readonly JsonSerializer _serializer;

        public JsonNetSerializerWrapper()
        {
            ContentType = "application/json";
            // Null members and default values are written out rather than omitted, so the output
            // carries every property of the object.
            _serializer = new JsonSerializer()
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include
            };
        }

        /// <summary>
        /// The caller's serializer is used as given, so its own settings decide which members are
        /// written.
        /// </summary>
        public JsonNetSerializerWrapper(JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
        }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';
                    _serializer.Serialize(jsonTextWriter, obj);
                    return stringWriter.ToString();
                }
            }
        }

        public string DateFormat { get; set; }
        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string ContentType { get; set; }
    }
}
