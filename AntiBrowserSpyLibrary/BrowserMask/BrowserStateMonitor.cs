using System;
using System.Collections.Generic;
using System.Threading;
using AntiBrowserSpyLibrary.Entities;
using AntiBrowserSpyLibrary.Manager;

namespace AntiBrowserSpyLibrary.BrowserMask
{
    /// <summary>
    /// Looks every two seconds whether each browser is installed and running, and tells of each change, on the
    /// thread that created the monitor (the GUI's).
    /// </summary>
    public class BrowserStateMonitor
    {
        private static readonly Lazy<BrowserStateMonitor> _instance = new Lazy<BrowserStateMonitor>(() => new BrowserStateMonitor());
        private readonly SynchronizationContext _context;
        private readonly Timer _timer;

        private BrowserStateMonitor()
        {
            _context = SynchronizationContext.Current;
            Browsers = SettingManager.GetBrowsers();
            _timer = new Timer(o =>
            {
                if (_context != null)
                {
                    _context.Post(p => Poll(), null);
                }
                else
                {
                    Poll();
                }
            }, null, 2000, 2000);
        }

        public static BrowserStateMonitor Instance => _instance.Value;

        /// <summary>
        /// One entity per browser; its State follows the browser.
        /// </summary>
        public List<BrowserEntity> Browsers { get; }

        /// <summary>
        /// A browser's state changed: the browser and its state before.
        /// </summary>
        public event Action<BrowserEntity, BrowserState> StateChanged;

        public void Poll()
        {
            foreach (BrowserEntity browser in Browsers)
            {
                BrowserState previous = browser.State;
                browser.State = browser.ReadState();
                if (browser.State != previous)
                {
                    StateChanged?.Invoke(browser, previous);
                }
            }
        }
    }
}
