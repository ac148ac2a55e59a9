/*
 * Holds a single log4net logger; InitLogging loads log4net's XML configuration and must run before
 * Logger returns anything but null.
 */
using log4net;
using System;

namespace Backup
{
    static class Log
    {
        static ILog _logger = null;
        internal static ILog Logger { get { return _logger; } }

        internal static void InitLogging(Type type)
        {
            log4net.Config.XmlConfigurator.Configure();
            _logger = LogManager.GetLogger(type);
        }
    }
}
