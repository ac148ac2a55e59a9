// Stand-in for the Outlook mailbox cleaner, which works through the interop service of Outlook, a host program not to be had here: it reports no working Outlook, and so no mails.
namespace OutlookCleaner
{
    public class OutlookCleaner : IEmlCleaner
    {
        public static OutlookCleaner Instance { get; } = new OutlookCleaner();

        private OutlookCleaner()
        {
        }

        public bool IsInteropServiceWorking(bool outlookIsRunning)
        {
            return false;
        }

        public bool IsOutlookApiUsable(bool outlookIsRunning)
        {
            return false;
        }

        public void CheckStatus()
        {
        }

        public void CleanMails(bool sentMails, bool deletedObjects, bool spamFolder)
        {
        }

        public int GetSpamFolderNumber() { return 0; }
        public int GetSentMailsNumber() { return 0; }
        public int GetDeletedObjectsNumber() { return 0; }
        public long GetSpamFolderSpaceUsed() { return 0; }
        public long GetSentMailsSpaceUsed() { return 0; }
        public long GetDeletedObjectsSpaceUsed() { return 0; }

        public void Dispose()
        {
        }
    }
}
