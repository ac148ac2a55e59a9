using System;
using AbLog;

namespace AbSettings
{
    /// <summary>
    /// The programs' global hub of the older framework: log, settings and language in one place.
    /// </summary>
    public static class G
    {
        public static void log(string message)
        {
            Log.Instance.Info(message);
        }

        public static void log(Exception exception)
        {
            Log.Error(exception.Message, exception);
        }
    }
}
