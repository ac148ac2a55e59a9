/*
 * Uploads a local file with WebClient and reports the result through two static events: the
 * completion handler reads the response as UTF-8 XML and raises OnUploadSuccessful with the text
 * of the root's link element, or OnUploadError otherwise. UploadImage returns at once and either
 * event fires later.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace RenvaZa.Utils
{
    internal class ImageUploader
    {
        public delegate void OnUploadSuccessfulEventHandler(string filename, string url);
        /// <summary>
        /// Static, so every subscriber hears about every upload; the filename argument tells the
        /// uploads apart.
        /// </summary>
        public static event OnUploadSuccessfulEventHandler OnUploadSuccessful;

        public delegate void OnUploadErrorEventHandler(string filename, string errorMessage, Exception exception);
        public static event OnUploadErrorEventHandler OnUploadError;

        /// <summary>
        /// Uploads the given file to the target url.
        /// </summary>
        /// <param name="targetUrl"></param>
        /// <param name="fileName"></param>
        public static void UploadImage(string targetUrl, string fileName)
        {
            var client = new WebClient();

            client.UploadFileCompleted += (sender, e) =>
            {
                if (!e.Cancelled)
                {
                    if (e.Error == null)
                    {
                        var xDocument = XDocument.Parse(Encoding.UTF8.GetString(e.Result));
                        // Success needs a root not named error with a link child; a response
                        // lacking either falls through to the generic error below, where e.Error
                        // is null.
                        if (xDocument.Root != null && xDocument.Root.Name != "error")
                        {
                            var urlElement = xDocument.Root.Element("link");
                            if (urlElement != null)
                            {
                                var url = urlElement.Value;
                                OnUploadSuccessful?.Invoke(fileName, url);
                                return;
                            }
                        }
                    }
                    OnUploadError?.Invoke(fileName, "Error occurred during upload", e.Error);
                }
                else
                {
                    OnUploadError?.Invoke(fileName, "Upload canceled", e.Error);
                }
            };

            //posts the file 
            client.UploadFileAsync(new Uri(targetUrl), fileName);
        }
    }
}
