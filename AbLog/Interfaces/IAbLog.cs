using System;

namespace AbLog.Interfaces
{
    /// <summary>
    /// The log the programs and libraries write to; messages are objects, exceptions are written below them.
    /// </summary>
    public interface IAbLog
    {
        void Debug(object message);
        void Debug(object message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void Error(object message);
        void Error(object message, Exception exception);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
    }
}
