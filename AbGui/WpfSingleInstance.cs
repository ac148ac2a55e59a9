using System;
using System.Threading;
using System.Windows;

namespace AbGui
{
    /// <summary>
    /// Keeps one instance of a program: a second start signals the first one, which brings its main window
    /// forward, and ends there, before the rest of its start-up runs.
    /// </summary>
    public static class WpfSingleInstance
    {
        private static Mutex _mutex;

        public static void Make(string name, Application application)
        {
            bool createdNew;
            _mutex = new Mutex(true, name, out createdNew);
            var signal = new EventWaitHandle(false, EventResetMode.AutoReset, name + ".Show");
            if (!createdNew)
            {
                signal.Set();
                Environment.Exit(0);
            }
            ThreadPool.RegisterWaitForSingleObject(signal, (state, timedOut) => application.Dispatcher.BeginInvoke(new Action(() =>
            {
                Window window = application.MainWindow;
                if (window == null)
                {
                    return;
                }
                window.Show();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
            })), null, Timeout.Infinite, false);
        }
    }
}
