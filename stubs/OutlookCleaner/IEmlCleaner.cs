// The mail cleaner interface that EmailCleaner's EmlCleaner and the Outlook cleaner share; it lives here, beside the Outlook stand-in, because EmailCleaner references this assembly.
using System;

namespace OutlookCleaner
{
    public interface IEmlCleaner : IDisposable
    {
        /// <summary>Recounts the boxes; the Get methods return what it found.</summary>
        void CheckStatus();
        void CleanMails(bool sentMails, bool deletedObjects, bool spamFolder);
        int GetSpamFolderNumber();
        int GetSentMailsNumber();
        int GetDeletedObjectsNumber();
        long GetSpamFolderSpaceUsed();
        long GetSentMailsSpaceUsed();
        long GetDeletedObjectsSpaceUsed();
    }
}
