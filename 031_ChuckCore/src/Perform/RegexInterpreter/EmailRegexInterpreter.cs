/*
 * Turns a request string into a mailbox type by searching it for one of three box names, then
 * hands counting, sizing or cleaning for that box to the EmailCleanerWrapper singleton for the
 * client given at construction. IsMatch goes through GetEntriesCount, which runs on a lock shared
 * by every instance and waits two seconds before each lookup. A request that names no known box
 * yields zero from the count and size methods and is left alone by GetReplacedText.
 */
using EmailCleaner;
using System.Threading;

namespace ChuckCore.Perform.RegexInterpreter
{
    /// <summary>
    /// processes text requests for email clients
    /// </summary>
    internal class EmailRegexInterpreter : IRegexInterpreter
    {
        private readonly EmailClients _emailClient;

        public EmailRegexInterpreter(EmailClients emailClient)
        {
            _emailClient = emailClient;
        }

        public string GetReplacedText(string cleanerRequested)
        {
            // Upper casing is needed because the box names are upper case and the substring test
            // in GetPostBoxTypeFromString is case sensitive.
            PostBoxTypes type = GetPostBoxTypeFromString(cleanerRequested.ToUpper());
            switch (type)
            {
                case PostBoxTypes.NONE:
                    // Both branches return the same text, so callers cannot tell from the result
                    // whether anything was cleaned.
                    return "CLEANED";
                default:
                    EmailCleanerWrapper.Instance.CleanEntries(_emailClient, type, ActionPerformer.Log);

                    return "CLEANED";
            }
        }

        public bool IsMatch(string content)
        {
            return GetEntriesCount(content) > 0;
        }

        public int GetEntriesCount(string cleanerRequested)
        {
            lock (s_SyncLock)
            {
                if (string.IsNullOrEmpty(cleanerRequested)) return 0;

                // Upper casing makes the box names match case insensitively; GetReplacedText does
                // the same, so names match there in any case.
                cleanerRequested = cleanerRequested.ToUpper();
                // Because this pause runs inside the static lock, every call holds it for at least
                // two seconds, so concurrent callers across all instances queue one behind
                // another.
                Thread.Sleep(2000);

                PostBoxTypes type = GetPostBoxTypeFromString(cleanerRequested);

                switch (type)
                {
                    case PostBoxTypes.NONE:
                        return 0;
                    default:
                        return EmailCleanerWrapper.Instance.GetCleanableEntriesCount(_emailClient, type, ActionPerformer.Log);
                }
            }
        }

        public const string SENT_BOX = "SENT_BOX";
        public const string TRASH_BOX = "TRASH_BOX";
        public const string JUNK_BOX = "JUNK_BOX";

        public long GetDataSize(string cleanerRequested)
        {
            if (string.IsNullOrEmpty(cleanerRequested))
                return 0;

            cleanerRequested = cleanerRequested.ToUpper();

            PostBoxTypes type = GetPostBoxTypeFromString(cleanerRequested);

            switch (type)
            {
                case PostBoxTypes.NONE:
                    return 0;
                default:
                    return EmailCleanerWrapper.Instance.GetCleanableEntriesSize(_emailClient, type, ActionPerformer.Log);
            }
        }

        /// <summary>
        /// Checks run in a fixed order, so a request naming several boxes maps to the first found:
        /// "CLEAN SENT_BOX TRASH_BOX" gives SENT_BOX. The input must already be upper case, or
        /// "sent_box" gives NONE.
        /// </summary>
        private static PostBoxTypes GetPostBoxTypeFromString(string cleanerRequested)
        {
            if (cleanerRequested.Contains(SENT_BOX))
            {
                return PostBoxTypes.SENT_BOX;
            }

            if (cleanerRequested.Contains(TRASH_BOX))
            {
                return PostBoxTypes.TRASH_BOX;
            }

            if (cleanerRequested.Contains(JUNK_BOX))
            {
                return PostBoxTypes.JUNK_BOX;
            }

            return PostBoxTypes.NONE;
        }

        /// <summary>
        /// Static, so one lock serializes GetEntriesCount across every instance and email client.
        /// </summary>
        private static readonly object s_SyncLock = new object();
    }
}
