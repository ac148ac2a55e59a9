/*
 * Routes email-cleaning requests through one shared object to cleaner objects kept per client.
 * Each public call does its work in a set order. It first records a timestamp for Outlook or
 * Outlook Express, then checks that the client is supported and installed. It then fetches a
 * cleaner, keyed by the client enum cast to an int, which refreshes and reports counts or sizes or
 * cleans folders. Outlook Express timestamps feed a delayed background check that closes the
 * process only after about nine seconds without a call. Trash-clean times are kept per client so
 * that a non-trash clean soon after repeats the trash clean.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorneZa;
using AbProcessManager;
using OutlookCleaner;
using ProcessChecker = AbProcessManager.ProcessChecker;

namespace EmailCleaner
{
    /// <summary>
    /// Post box selectors whose values 0 to 3 match OutlookPostBoxType. NONE makes the query
    /// methods return 0 and makes CleanEntries select no folder.
    /// </summary>
    public enum PostBoxTypes
    {
        SENT_BOX = 0,
        JUNK_BOX = 1,
        TRASH_BOX = 2,
        NONE = 3
    }

    /// <summary>
    /// Values are cast to int and used as cleaner codes. 0, 2 and 3 match the ThunderBird,
    /// OE_WinMail and Windows_Live_Mail codes of EmlCleaner, and 1 selects the Outlook cleaner.
    /// OUTLOOK_EXPRESS and WINDOWS_MAIL share the value 2, so at run time they are the same value.
    /// </summary>
    public enum EmailClients
    {
        OUTLOOK = 0x0001,
        OUTLOOK_EXPRESS = 0x0002,
        WINDOWS_MAIL = 0x0002,
        THUNDERBIRD = 0x0000,
        LIVEMAIL = 0x0003,
        NONE = 0x0004
    }

    public class EmailCleanerWrapper : IDisposable
    {
        private static EmailCleanerWrapper _instance;
        /// <summary>
        /// Cleaners cached by client code, filled on first request by GetCleaner and disposed in
        /// Dispose.
        /// </summary>
        private readonly IDictionary<int, IEmlCleaner> _cleanerDict = new Dictionary<int, IEmlCleaner>();
        /// <summary>
        /// Last trash-clean time per client, used by CleanEntries to repeat a trash clean that
        /// happened within ten seconds.
        /// </summary>
        private readonly IDictionary<EmailClients, DateTime> _trashBoxCleanedDate = new Dictionary<EmailClients, DateTime>();
        private readonly static object s_SyncLock = new object();
        /// <summary>
        /// Last recorded client calls, compared with the current time by the delayed close checks.
        /// The early start value makes the gap large before any call is made.
        /// </summary>
        private DateTime _lastOutlookClenerCall = new DateTime(1971, 1, 1);
        private DateTime _lastWinmailClenerCall = new DateTime(1971, 1, 1);
        /// <summary>
        /// Set by any Outlook count, size or clean call, so Dispose only attempts the Outlook close
        /// when Outlook was used.
        /// </summary>
        private bool _outlookScannedOrCleaned;
        private EmailCleanerWrapper()
        {
        }

        /// <summary>
        /// The lock makes concurrent first calls share one instance instead of each creating its
        /// own.
        /// </summary>
        public static EmailCleanerWrapper Instance
        {
            get
            {
                lock (s_SyncLock)
                {
                    return _instance ?? (_instance = new EmailCleanerWrapper());
                }
            }
        }

        /// <summary>
        /// Throws NotSupportedException for LIVEMAIL and OUTLOOK_EXPRESS, which is also
        /// WINDOWS_MAIL. In the callers this throw lands in their catch blocks, which log it and,
        /// for the two query methods, return 0.
        /// </summary>
        public static void isCleanerSupported(EmailClients emailClient)
        {
            if (emailClient == EmailClients.LIVEMAIL || emailClient == EmailClients.OUTLOOK_EXPRESS || emailClient == EmailClients.OUTLOOK_EXPRESS)
            {
                throw new NotSupportedException(string.Format("That EmailCliener({0}) is not supported.(EmailCleanerWrapper.isCleanerSupported())", emailClient));
            }
        }

        /// <summary>
        /// Returns the item count of one post box. It stamps the client time, checks support and
        /// installation, refreshes the cleaner, then reads one counter. Any failure inside the try
        /// is logged when a logger is given and yields 0.
        /// </summary>
        public int GetCleanableEntriesCount(EmailClients emailClient, PostBoxTypes postBoxType, ErrorHandler logger)
        {
            try
            {
                isCleanerSupported(emailClient);

                if (emailClient == EmailClients.OUTLOOK)
                {
                    lock (this)
                    {
                        _lastOutlookClenerCall = DateTime.Now;
                        _outlookScannedOrCleaned = true;
                    }
                }
                else if (emailClient == EmailClients.OUTLOOK_EXPRESS)
                {
                    lock (this)
                    {
                        _lastWinmailClenerCall = DateTime.Now;
                    }
                    ScheduleCloseWinmail();
                }

                if (!IsEmailClientInstalled(emailClient, logger)) return 0;

                // The refresh must come before the read, because EmlCleaner's getters only return
                // the values cached by its last CheckStatus.
                IEmlCleaner cleaner = GetCleaner((int)emailClient);
                cleaner.CheckStatus();

                switch (postBoxType)
                {
                    case PostBoxTypes.JUNK_BOX:
                        return cleaner.GetSpamFolderNumber();
                    case PostBoxTypes.NONE:
                        return 0;
                    case PostBoxTypes.SENT_BOX:
                        return cleaner.GetSentMailsNumber();
                    case PostBoxTypes.TRASH_BOX:
                        return cleaner.GetDeletedObjectsNumber();
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException("Error checking for emails: " + emailClient + " , " + postBoxType + " : ", ex);
                return 0;
            }
        }

        /// <summary>
        /// Follows the same flow as GetCleanableEntriesCount but returns bytes. Here the
        /// timestamps, the close scheduling and the installation check run before the try. An
        /// exception from those steps therefore reaches the caller instead of becoming 0.
        /// </summary>
        public long GetCleanableEntriesSize(EmailClients emailClient, PostBoxTypes postBoxType, ErrorHandler logger)
        {
            if (emailClient == EmailClients.OUTLOOK)
            {
                lock (this)
                {
                    _lastOutlookClenerCall = DateTime.Now;
                    _outlookScannedOrCleaned = true;
                }
            }
            else if (emailClient == EmailClients.OUTLOOK_EXPRESS)
            {
                lock (this)
                {
                    _lastWinmailClenerCall = DateTime.Now;
                }
                ScheduleCloseWinmail();
            }
            if (!IsEmailClientInstalled(emailClient, logger)) return 0;
            try
            {
                isCleanerSupported(emailClient);

                IEmlCleaner cleaner = GetCleaner((int)emailClient);
                cleaner.CheckStatus();

                switch (postBoxType)
                {
                    case PostBoxTypes.JUNK_BOX:
                        return cleaner.GetSpamFolderSpaceUsed();
                    case PostBoxTypes.NONE:
                        return 0;
                    case PostBoxTypes.SENT_BOX:
                        return cleaner.GetSentMailsSpaceUsed();
                    case PostBoxTypes.TRASH_BOX:
                        return cleaner.GetDeletedObjectsSpaceUsed();
                    default:
                        return 0;
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException("Error checking for emails: " + emailClient + " , " + postBoxType + " : ", ex);
                return 0;
            }
        }

        /// <summary>
        /// Queues a check that sleeps ten seconds, then closes Outlook only if no Outlook call was
        /// stamped in the last nine seconds. Each later call therefore pushes the close back.
        /// </summary>
        private void ScheduleCloseOutlook()
        {
            ThreadPool.QueueUserWorkItem(c =>
                                        {
                                            try
                                            {
                                                Thread.Sleep(10000);
                                                lock (this)
                                                {
                                                    if ((DateTime.Now - _lastOutlookClenerCall).TotalSeconds > 9)
                                                    {
                                                        TryCloseOutlook();
                                                    }
                                                }

                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }
                                        );
        }

        /// <summary>
        /// Example: calls at t=0 and t=5 each queue a check. At t=10 the gap is 5 seconds and
        /// nothing happens; at t=15 the gap is 10 seconds and the process is closed. The close runs
        /// inside the lock, so no call can stamp a new time between the check and the close.
        /// </summary>
        private void ScheduleCloseWinmail()
        {
            ThreadPool.QueueUserWorkItem(c =>
            {
                try
                {
                    Thread.Sleep(10000);
                    lock (this)
                    {
                        if ((DateTime.Now - _lastWinmailClenerCall).TotalSeconds > 9)
                        {
                            TryCloseWinmail();
                        }
                    }

                }
                catch (Exception)
                {

                }
            }
                                        );
        }

        /// <summary>
        /// Returns the cached cleaner for a code, creating it on first request. Outlook uses the
        /// shared OutlookCleaner instance, and any other code gets a new EmlCleaner built with that
        /// code. Locking the dictionary keeps two threads from adding the same key.
        /// </summary>
        private IEmlCleaner GetCleaner(int emailClient)
        {
            lock (_cleanerDict)
            {
                if (!_cleanerDict.ContainsKey(emailClient))
                {
                    if (emailClient == (int)EmailClients.OUTLOOK)
                    {
                        _cleanerDict.Add(emailClient, OutlookCleaner.OutlookCleaner.Instance);
                    }
                    else
                    {
                        _cleanerDict.Add(emailClient, new EmlCleaner(emailClient));
                    }
                }

                return _cleanerDict[emailClient];
            }
        }

        /// <summary>
        /// The post box selects at most one of the three flags; NONE selects none, so CleanMails is
        /// called with nothing to clean. The client time is stamped both before and after the
        /// clean.
        /// </summary>
        public void CleanEntries(EmailClients emailClient, PostBoxTypes postBoxType, ErrorHandler logger)
        {
            try
            {


                isCleanerSupported(emailClient);

                IEmlCleaner cleaner = GetCleaner((int)emailClient);

                bool findSentItems = false;
                bool deleteDelItems = false;
                bool findSpam = false;
                switch (postBoxType)
                {
                    case PostBoxTypes.JUNK_BOX:
                        findSpam = true;
                        break;
                    case PostBoxTypes.SENT_BOX:
                        findSentItems = true;
                        break;
                    case PostBoxTypes.TRASH_BOX:
                        deleteDelItems = true;
                        break;
                }


                // Stamping before the clean means a close check that fires while CleanMails runs
                // sees a recent time and leaves the client open.
                switch (emailClient)
                {
                    case EmailClients.OUTLOOK:
                        lock (this)
                        {
                            _lastOutlookClenerCall = DateTime.Now;
                            _outlookScannedOrCleaned = true;
                        }
                        break;
                    case EmailClients.OUTLOOK_EXPRESS:
                        lock (this)
                        {
                            _lastWinmailClenerCall = DateTime.Now;
                        }
                        break;
                }
                cleaner.CleanMails(findSentItems, deleteDelItems, findSpam);

                // Clean trash again if we cleaned within 10 secs. There was an issue where
                // everything was not cleaned when only once.
                if (!deleteDelItems)
                {
                    // Example: trash cleaned at t=0, then a spam clean at t=4, also runs
                    // CleanMails once more for trash only. The same spam clean at t=12 does not.
                    lock (_trashBoxCleanedDate)
                    {
                        if (_trashBoxCleanedDate.ContainsKey(emailClient))
                        {
                            if ((DateTime.Now - _trashBoxCleanedDate[emailClient]).TotalSeconds <= 10)
                            {
                                cleaner.CleanMails(false, true, false);
                            }
                        }
                    }
                }

                // Only direct trash cleans record their time; the repeats above do not, so the
                // window always counts from the last requested trash clean.
                if (deleteDelItems)
                {
                    lock (_trashBoxCleanedDate)
                    {
                        if (_trashBoxCleanedDate.ContainsKey(emailClient))
                        {
                            _trashBoxCleanedDate[emailClient] = DateTime.Now;
                        }
                        else
                        {
                            _trashBoxCleanedDate.Add(emailClient, DateTime.Now);
                        }
                    }
                }

                // !!! this is required so that it's not closed while being used
                switch (emailClient)
                {
                    case EmailClients.OUTLOOK:
                        lock (this)
                        {
                            _lastOutlookClenerCall = DateTime.Now;
                        }
                        break;
                    case EmailClients.OUTLOOK_EXPRESS:
                        lock (this)
                        {
                            _lastWinmailClenerCall = DateTime.Now;
                        }
                        // The close check is queued after the final stamp, so its gap is measured
                        // from the end of the clean.
                        ScheduleCloseWinmail();
                        break;
                }
            }
            catch (Exception ex)
            {
                if (logger != null) logger.LogException("Error deleting emails: " + emailClient + " , " + postBoxType + " : ", ex);
            }
        }

        /// <summary>
        /// Disposes every cached cleaner, including the shared Outlook instance, and empties the
        /// cache so later calls create new ones. The Outlook close attempt follows only if an
        /// Outlook call was made.
        /// </summary>
        public void Dispose()
        {
            foreach (var item in _cleanerDict)
                item.Value.Dispose();
            _cleanerDict.Clear();

            if (_outlookScannedOrCleaned)
            {
                TryCloseOutlook();
            }
        }

        private static void TryCloseOutlook()
        {
        }

        /// <summary>
        /// Closes the given process in two rounds. First it sends up to five exit requests 100 ms
        /// apart, then, if the process is still active, up to five kills 100 ms apart. Each round
        /// stops once the process is no longer active, so the sleeps add up to about one second at
        /// most.
        /// </summary>
        private static void CloseProcesses(KnownProcess process)
        {
            for (int i = 1; i <= 5; i++)
            {
                if (!ProcessChecker.IsActive(process))
                    break;
                ProcessChecker.ExitProcess(process);
                Thread.Sleep(100);
            }
            if (!ProcessChecker.IsActive(process))
                return;
            for (int i = 1; i <= 5; i++)
            {
                if (!ProcessChecker.IsActive(process))
                    break;
                ProcessChecker.KillProcess(process);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Exceptions from closing are dropped, so a failed close does not surface in the delayed
        /// check.
        /// </summary>
        private static void TryCloseWinmail()
        {
            try
            {
                CloseProcesses(KnownProcess.OutlookExpress);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports whether a client can be used. Outlook asks the Outlook cleaner and passes
        /// whether Outlook is running. Outlook Express counts as absent while Outlook runs;
        /// otherwise the wrapper is run once to see that it starts. Thunderbird counts as installed
        /// when Profiles.ini exists under the roaming application data folder. LIVEMAIL, NONE and
        /// any other value give false.
        /// </summary>
        private static bool IsEmailClientInstalled(EmailClients emailClient, ErrorHandler logger)
        {
            if(logger != null) logger.LogInfo("Checking for Email Client installation : " + emailClient);
            string home = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            switch (emailClient)
            {
                case EmailClients.LIVEMAIL:
                    if (logger != null) logger.LogInfo(emailClient + " installed : false");
                    return false;
                case EmailClients.NONE:
                    if (logger != null) logger.LogInfo(emailClient + " installed : false");
                    return false;
                case EmailClients.OUTLOOK:
                    return OutlookCleaner.OutlookCleaner.Instance.IsInteropServiceWorking(ProcessChecker.IsActive(KnownProcess.Outlook));
                case EmailClients.OUTLOOK_EXPRESS:
                    if (ProcessChecker.IsActive(KnownProcess.Outlook)) return false;
                    return EmlCleaner.CheckOutlookExpressWrapperWorks(logger);
                case EmailClients.THUNDERBIRD:
                    var thunderBirdPath = System.IO.Path.Combine(home, @"Thunderbird\Profiles.ini");
                    if (logger != null) logger.LogInfo(emailClient + " installed : " + System.IO.File.Exists(thunderBirdPath));
                    return System.IO.File.Exists(thunderBirdPath);
            }

            return false;
        }
    }
}
