using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    /// <summary>
    /// Keeps a download in an XML file, so that a later start resumes it from the part on disk.
    /// </summary>
    public static class DownloadStateSerializer
    {
        public static void Serialize(IDownloadItem item, string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            new XElement("DownloadItem",
                new XAttribute("Url", item.DownloadData.DownloadLocation),
                new XAttribute("Directory", item.DownloadData.FileDirectory),
                new XAttribute("FileName", item.DownloadData.FileName),
                new XAttribute("State", item.State.State),
                new XAttribute("BytesReceived", item.State.BytesReceived),
                new XAttribute("TotalBytes", item.State.TotalBytes)).Save(filePath);
        }

        public static IDownloadItem Deserialize(string filePath)
        {
            XElement element = XElement.Load(filePath);
            var data = new DownloadItemData(new Uri((string)element.Attribute("Url")), (string)element.Attribute("Directory"),
                (string)element.Attribute("FileName"), true);
            var state = new DownloadItemState
            {
                State = (DownloadState)Enum.Parse(typeof(DownloadState), (string)element.Attribute("State")),
                BytesReceived = long.Parse((string)element.Attribute("BytesReceived"), CultureInfo.InvariantCulture),
                TotalBytes = long.Parse((string)element.Attribute("TotalBytes"), CultureInfo.InvariantCulture)
            };
            return new DownloadItem(data, state);
        }
    }
}
