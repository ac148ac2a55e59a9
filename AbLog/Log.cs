using System;
using System.Diagnostics;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;

namespace AbLog
{
    /// <summary>
    /// The application log: one line per entry in a text file, the exception below it.
    /// Until Startup names the application, entries go to a file named after the running process.
    /// </summary>
    public class Log : IAbLog
    {
        private static readonly object SyncRoot = new object();

        public static Log Instance { get; } = new Log();

        public string LogFilePath { get; private set; }

        private Log()
        {
            string name = Process.GetCurrentProcess().ProcessName;
            LogFilePath = Path.Combine(Path.GetTempPath(), name + ".log");
        }

        /// <summary>
        /// Moves the log into the application's local data folder and writes the start entry.
        /// </summary>
        public void Startup(AppInformation appInformation)
        {
            string folder = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation), "Logs");
            Directory.CreateDirectory(folder);
            LogFilePath = Path.Combine(folder, appInformation.AppName + ".log");
            Write("INFO", $"Startup {appInformation.AppName} {appInformation.Version}", null);
        }

        public void Shutdown()
        {
            Write("INFO", "Shutdown", null);
        }

        /// <summary>
        /// Static form for code that has no log instance at hand.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            Instance.Write("ERROR", message, exception);
        }

        public void Debug(object message) => Write("DEBUG", message, null);
        public void Debug(object message, Exception exception) => Write("DEBUG", message, exception);
        public void Info(object message) => Write("INFO", message, null);
        public void Info(object message, Exception exception) => Write("INFO", message, exception);
        public void Warn(object message) => Write("WARN", message, null);
        public void Warn(object message, Exception exception) => Write("WARN", message, exception);
        public void Error(object message) => Write("ERROR", message, null);
        void IAbLog.Error(object message, Exception exception) => Write("ERROR", message, exception);
        public void Fatal(object message) => Write("FATAL", message, null);
        public void Fatal(object message, Exception exception) => Write("FATAL", message, exception);

        private void Write(string level, object message, Exception exception)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}";
            if (exception != null)
            {
                line += exception + Environment.NewLine;
            }
            lock (SyncRoot)
            {
                try
                {
                    File.AppendAllText(LogFilePath, line);
                }
                catch (IOException)
                {
                    // A log that can't be written must not stop the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
