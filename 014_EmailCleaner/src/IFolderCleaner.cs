/*
 * Declares an internal post box enum numbered like PostBoxTypes, and an interface for Outlook
 * cleaners covering installation, counts, storage size, cleaning and silent mode.
 */
namespace EmailCleaner
{
    internal enum OutlookPostBoxType
    {
        SENT_BOX = 0,
        JUNK_BOX = 1,
        TRASH_BOX = 2,
        NONE = 3
    }

    internal interface IOutlookCleaner
    {
        bool IsOutlookInstalled();
        int GetEmailsCount(OutlookPostBoxType postBox);
        double GetEmailsStorageSize(OutlookPostBoxType postBox);
        void CleanOutlookPostBox(OutlookPostBoxType postBox);
        void SetSilentMode(bool silentModeTurnedOn);
    }
}
