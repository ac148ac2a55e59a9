using System.Collections.Generic;
using CommunicationHandling;

namespace BrowserSubProcess.Downloads {
    /// <summary>
    /// The downloads of this process by their id.
    /// </summary>
    public class SecureDownloads {
        private readonly Dictionary<string, SecureDownload> downloads = new Dictionary<string, SecureDownload>();

        public void addDownload(SecureDownload download) {
            downloads[download.id] = download;
        }

        public Dictionary<string, SecureDownload> GetDownloads() {
            return downloads;
        }
    }
}
