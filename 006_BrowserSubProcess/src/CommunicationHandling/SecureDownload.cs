namespace CommunicationHandling {
    /// <summary>
    /// A download of a tab and its progress. Setting cancel asks the download to stop.
    /// </summary>
    public class SecureDownload {
        public string id;
        public string name;
        public string url;
        public string savePath;
        public bool isComplete;
        public bool isCanceled;
        public bool cancel;
        public int percentComplete;
        public long receivedBytes;
        public long totalBytes;
        public long currentSpeed;

        public SecureDownload(string name, string url, string savePath, string id) {
            this.name = name;
            this.url = url;
            this.savePath = savePath;
            this.id = id;
        }
    }
}
