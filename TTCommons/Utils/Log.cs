using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Config;

namespace TTCommons.Utils
{
    /// <summary>
    /// The program's log4net log, configured from the log4net section of its .config file.
    /// </summary>
    public static class Log
    {
        static Log()
        {
            XmlConfigurator.Configure();
            Logger = LogManager.GetLogger(typeof(Log));
        }

        public static ILog Logger { get; }

        /// <summary>
        /// Lets the named file appender write to the given file from now on.
        /// </summary>
        public static void ChangeLogFileName(string appenderName, string path)
        {
            foreach (FileAppender appender in LogManager.GetRepository().GetAppenders().OfType<FileAppender>().Where(a => a.Name == appenderName))
            {
                appender.File = path;
                appender.ActivateOptions();
            }
        }
    }
}
