using System;
using System.IO;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace AbZip.Serialization
{
    /// <summary>
    /// Keeps an object as XML in a named entry of a password-protected zip file.
    /// </summary>
    public static class ZipedXmlSerializationHelper
    {
        /// <summary>
        /// Writes the object as XML into the entry, replacing the zip file; false when it can't be written.
        /// </summary>
        public static bool SerializeToFileInZip(object value, string entryName, string zipFilePath, string password)
        {
            try
            {
                string folder = Path.GetDirectoryName(zipFilePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (var zip = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    zip.Password = password;
                    zip.PutNextEntry(new ZipEntry(entryName) { DateTime = DateTime.Now });
                    new XmlSerializer(value.GetType()).Serialize(zip, value);
                    zip.CloseEntry();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the entry back as the given type; null when the file or entry is missing, the password is
        /// wrong or the content isn't that type.
        /// </summary>
        public static object DeserializeFromFileInZip(Type type, string entryName, string zipFilePath, string password)
        {
            if (!File.Exists(zipFilePath))
            {
                return null;
            }
            try
            {
                using (var zip = new ZipFile(zipFilePath) { Password = password })
                {
                    ZipEntry entry = zip.GetEntry(entryName);
                    if (entry == null)
                    {
                        return null;
                    }
                    using (Stream stream = zip.GetInputStream(entry))
                    {
                        return new XmlSerializer(type).Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
