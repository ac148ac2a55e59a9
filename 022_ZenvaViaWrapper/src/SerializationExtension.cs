/*
 * Extension methods write an object to an XML file and read one back, building each XmlSerializer
 * from the receiver's runtime type rather than from T.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZenvaViaWrapper
{
    public static class SerializationExtension
    {
        public static void SerializeObject<T>(this T toSerialize, string filename)
        {
            // GetType() means a derived object typed as its base is written with its own members;
            // a null receiver throws here.
            XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
            TextWriter textWriter = new StreamWriter(filename);
            xmlSerializer.Serialize(textWriter, toSerialize);
            textWriter.Close();
        }

        public static T DeserializeObject<T>(this T toDeserialize, string filename)
        {
            var xmlSerializer = new XmlSerializer(toDeserialize.GetType());
            using (FileStream fileStream = File.OpenRead(filename))
            {
               // With DTDs prohibited and no resolver, the reader won't process document type
               // definitions or fetch external resources.
               var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
               using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
               {
                  return (T)xmlSerializer.Deserialize(xmlReader);
               }
            }
        }
    }
}
