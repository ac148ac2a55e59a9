/*
 * One localized product name, pairing a language code with its text.
 */
namespace VelroRix.Model.DataHub {
    using RestSharp.Deserializers;
    public class ProductName {

        [DeserializeAs(Name = "langCode")] public string LangCode { get; set; }

        [DeserializeAs(Name = "name")] public string Name { get; set; }

    }
}
