using System;
using System.Threading;

namespace BrowserMask
{
    public static class GloballyIgnoreExceptions
    {
        /// <summary>
        /// Exceptions that tell of no fault and get no bug report: a thread aborted and work cancelled, as
        /// happens while the program ends.
        /// </summary>
        public static bool ShouldExceptionBeIgnoredGlobally(Exception exception)
        {
            return exception is ThreadAbortException || exception is OperationCanceledException;
        }
    }
}
