/*
 * Wraps a log4net logger with methods that write fatal errors, exceptions, error messages, info
 * and warnings, each writing under one shared lock. A fatal exception is logged first; then,
 * unless it is an ObjectDisposedException, the Windows Forms application is told to exit. The
 * parameterless constructor sets a flag that makes every public method return before touching the
 * logger, which stays null in that case.
 */
using System;
using System.Windows.Forms;
using log4net;

namespace NorneZa
{
    public class ErrorHandler
    {
        private readonly ILog _log;
        /// <summary>
        /// When true, every public method returns at once and nothing is written.
        /// </summary>
        private readonly bool _useDebugWriteLine;
        /// <summary>
        /// Shared by all logging methods so that entries from different threads are written one at
        /// a time.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Only the logger is stored; the name and version arguments are not kept.
        /// </summary>
        public ErrorHandler(ILog errorLogger, string applicationName, float applicationVersion)
        {
            this._log = errorLogger;
        }

        public ErrorHandler()
        {
            _useDebugWriteLine = true;
        }

        public void HandleFatalException(Exception ex)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                var innerExcepion = "Inner Exception: No Inner Exception.";
                if (ex.InnerException != null)
                    innerExcepion = "Inner Excepion: " + ex.InnerException + " : " + ex.InnerException.StackTrace;
                _log.Fatal("FatalException: " + ex + " : " + ex.StackTrace + innerExcepion);
                // The exception has already been written as fatal, so an ObjectDisposedException
                // still shows in the log but does not end the application.
                if (ex is ObjectDisposedException)
                {
                    _log.Info("Ignored ObjectDisposedException!");
                    return;
                }
                ReportBug(ex);
                Application.Exit();
            }
        }

        /// <summary>
        /// Writes the comment and the exception as two separate error entries; each call takes the
        /// lock on its own, so another thread's entry can fall between them.
        /// </summary>
        public void LogException(string comment, Exception ex)
        {
            if (_useDebugWriteLine) return;
            LogErrorMessage(comment);
            LogException(ex);
        }

        public void LogException(Exception ex)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                // The inner exception's text and stack trace are appended directly after the outer
                // stack trace, with no separator.
                var innerExcepion = "Inner Exception: No Inner Exception.";
                if (ex.InnerException != null)
                    innerExcepion = "Inner Excepion: " + ex.InnerException + " : " + ex.InnerException.StackTrace;

                _log.Error("Exception: " + ex + " : " + ex.StackTrace + innerExcepion);
            }
        }

        public void LogErrorMessage(string errormessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                _log.Error("Error message : " + errormessage);
            }
        }

        /// <summary>
        /// Like the error overload, the message and the exception become separate entries, each
        /// written under its own lock.
        /// </summary>
        public void LogInfo(string message, Exception ex)
        {
            if (_useDebugWriteLine) return;
            LogInfo(message);
            LogInfo(ex);
        }

        /// <summary>
        /// Logs an Exception as info.
        /// This should enable us to look for exceptions that are happening in the logs
        /// </summary>
        /// <param name="exception">exception object to log to the log4net logger</param>
        public void LogInfo(Exception exception)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                // The exception is passed as a separate argument, so log4net renders it, unlike
                // the error methods, which build the text themselves.
                _log.Info("Logging Exception as info:", exception);
                if (exception.InnerException != null)
                    _log.Info("Logging InnnerException as info:", exception.InnerException);
            }
        }

        /// <summary>
        /// Logs a generic info message to the log4net logger
        /// </summary>
        public void LogInfo(string infoMessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                _log.Info(infoMessage);
            }
        }

        /// <summary>
        /// Ignores its argument and only asks the application to exit.
        /// </summary>
        private static void ReportBug(Exception exception)
        {
            Application.Exit();
        }

        /// <summary>
        /// Logs a generic warning message to the log4net logger
        /// </summary>
        public void LogWarn(string infoMessage)
        {
            lock (_syncRoot)
            {
                if (_useDebugWriteLine) return;
                _log.Warn(infoMessage);
            }
        }
    }
}
