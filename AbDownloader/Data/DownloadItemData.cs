using System;
using System.IO;

namespace AbDownloader.Data
{
    /// <summary>
    /// What is downloaded and where to: the file's address and the folder and name it is saved under.
    /// </summary>
    public class DownloadItemData
    {
        /// <param name="createDirectory">True to create the target folder at once when it is missing.</param>
        public DownloadItemData(Uri downloadLocation, string fileDirectory, string fileName, bool createDirectory)
        {
            DownloadLocation = downloadLocation;
            FileDirectory = fileDirectory;
            FileName = fileName;
            if (createDirectory)
            {
                Directory.CreateDirectory(fileDirectory);
            }
        }

        public Uri DownloadLocation { get; }

        public string FileDirectory { get; }

        public string FileName { get; }

        public string FileDestination => Path.Combine(FileDirectory, FileName);
    }
}
