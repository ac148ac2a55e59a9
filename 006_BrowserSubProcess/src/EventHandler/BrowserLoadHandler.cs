/*
 * Reports loading state for each browser to the other process and, when a connection timeout is
 * configured, turns a load that runs too long into an error page. Each loading-state change starts
 * a worker thread. While the page is loading, one worker at a time, guarded by IsBusy, waits on a
 * shared stopwatch until the timeout passes or the stopwatch is reset. It then sends a
 * ConnectionFailed error through OnLoadError. When loading ends, a worker resets that stopwatch,
 * which ends the wait. IsBusy and _exitStopWatch are shared across these threads and are touched
 * only under _syncRoot.
 */
using System;
using System.Diagnostics;
using System.Threading;

using CefSharp;

namespace BrowserSubProcess.EventHandler
{
    internal class BrowserLoadHandler : ILoadHandler
    {

        /// <summary>
        /// True while a timeout worker is waiting, so repeated loading-state callbacks do not start
        /// parallel waits.
        /// </summary>
        private bool IsBusy;
        /// <summary>
        /// Timer for the current load; it is created lazily and set back to null after a timeout
        /// fires.
        /// </summary>
        private Stopwatch _exitStopWatch;
        private readonly object _syncRoot = new object();

        public BrowserLoadHandler()
        {
        }

        public void OnFrameLoadEnd(IWebBrowser browserControl, FrameLoadEndEventArgs frameLoadEndArgs)
        {
        }

        public void OnFrameLoadStart(IWebBrowser browserControl, FrameLoadStartEventArgs frameLoadStartArgs)
        {
        }

        public void OnLoadError(IWebBrowser browserControl, LoadErrorEventArgs e)
        {
            // Aborted and NetworkChanged only clear the loading indicator. Any other error on the
            // main frame shows an error page for the last URL, and errors in sub-frames are
            // ignored.
            if (e.ErrorCode == CefErrorCode.Aborted || e.ErrorCode == CefErrorCode.NetworkChanged)
            {
                InterCommunication.getInstance().sendLoadingState(false, BrowserWrapperHandling.getId(browserControl));
            }
            else if (e.Frame.IsMain)
            {
                Global.createErrorPage(browserControl.GetBrowser(),
                    BrowserWrapperHandling.getLastUrl(browserControl), LanguageHelper.g("noconnectionTitle"),
                    LanguageHelper.g("noconnectionDescription"));
            }
        }
        public void OnLoadingStateChange(IWebBrowser browserControl, LoadingStateChangedEventArgs loadingStateChangedArgs)
        {

            // Sent on every change, so the other side sees both the start and the end of a load.
            InterCommunication.getInstance().sendLoadingState(browserControl.IsLoading, BrowserWrapperHandling.getId(browserControl));

            if (Global.useConnectionTimeout)
            {
                var thread = new Thread(() =>
                {
                    // IsLoading is read when the worker runs, not when the callback fired.
                    if (browserControl.IsLoading)
                    {
                        // The thread keeps its own reference, so another thread that clears the
                        // field cannot leave it with none.
                        Stopwatch stopWatch;
                        lock (_syncRoot)
                        {
                            // A second callback during a running wait returns at once, and the
                            // running worker keeps its stopwatch.
                            if (IsBusy)
                            {
                                return;
                            }
                            IsBusy = true;

                            if (_exitStopWatch == null)
                            {
                                _exitStopWatch = new Stopwatch();
                            }
                            if (!_exitStopWatch.IsRunning)
                            {
                                _exitStopWatch.Start();
                            }
                            stopWatch = _exitStopWatch;
                        }

                        // Polls every millisecond. For example, with connectionTimeoutInSeconds at
                        // 30 the loop ends after 30 s, or sooner if a not-loading worker resets
                        // the stopwatch, since a reset also stops it.
                        while (stopWatch.IsRunning && stopWatch.Elapsed < TimeSpan.FromSeconds(Global.connectionTimeoutInSeconds))
                        {
                            Thread.Sleep(1);
                        }

                        // A stopwatch that is still running means the timeout elapsed, rather than
                        // the load finishing and resetting it.
                        if (stopWatch.IsRunning)
                        {
                            try
                            {
                                if (browserControl != null && browserControl.IsBrowserInitialized)
                                {
                                    // A synthetic error is built so the usual OnLoadError path
                                    // decides the outcome; ConnectionFailed on the main frame
                                    // leads to the error page.
                                    LoadErrorEventArgs e = new LoadErrorEventArgs(browserControl.GetBrowser(), browserControl.GetBrowser().MainFrame, CefErrorCode.ConnectionFailed, "No connection could be established", browserControl.Address);
                                    OnLoadError(browserControl, e);
                                }
                            }
                            catch (Exception)
                            {
                                //never die
                            }
                            finally
                            {
                                // Clearing the field makes the next load start with a fresh
                                // stopwatch.
                                lock (_syncRoot)
                                {
                                    stopWatch.Reset();
                                    _exitStopWatch = null;
                                }
                            }
                        }
                        // IsBusy is cleared whenever the wait ends, whether by timeout or by
                        // reset.
                        lock (_syncRoot)
                        {
                            IsBusy = false;
                        }
                    }
                    else
                    {
                        lock (_syncRoot)
                        {
                            // IsBusy is cleared only when a stopwatch exists; the reset is what
                            // ends a waiting worker's loop.
                            if (_exitStopWatch != null)
                            {
                                if (_exitStopWatch.IsRunning)
                                {
                                    _exitStopWatch.Reset();
                                }
                                IsBusy = false;
                            }
                        }
                    }
                });
                thread.Start();
            }
        }
    }
}
