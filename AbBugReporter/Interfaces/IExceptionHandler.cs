using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace AbBugReporter.Interfaces
{
    /// <summary>
    /// A program's handlers for the exceptions nothing else caught.
    /// </summary>
    public interface IExceptionHandler
    {
        void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e);

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e);

        void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e);

        void Application_ThreadException(object sender, ThreadExceptionEventArgs e);

        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e);
    }
}
