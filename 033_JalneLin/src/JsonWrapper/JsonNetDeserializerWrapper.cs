/*
 * Adapts Json.NET to RestSharp's IDeserializer by deserializing the raw response content into the
 * requested type T.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;

namespace JalneLin.JsonWrapper
{
    class JsonNetDeserializerWrapper : IDeserializer
    {
        public T Deserialize<T>(IRestResponse response)
        {
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string DateFormat { get; set; }
    }
}
