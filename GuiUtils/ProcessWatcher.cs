using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace GuiUtils
{
    /// <summary>
    /// Watches the browsers and mail programs; when some of them that were running have all closed,
    /// ProcessesClosed names them.
    /// </summary>
    public class ProcessWatcher
    {
        public enum Processes
        {
            Chrome,
            InternetExplorer,
            FireFox,
            Opera,
            Safari,
            Outlook,
            Thunderbird
        }

        private static readonly Dictionary<Processes, string> ProcessNames = new Dictionary<Processes, string>
        {
            { Processes.Chrome, "chrome" },
            { Processes.InternetExplorer, "iexplore" },
            { Processes.FireFox, "firefox" },
            { Processes.Opera, "opera" },
            { Processes.Safari, "safari" },
            { Processes.Outlook, "outlook" },
            { Processes.Thunderbird, "thunderbird" }
        };

        private static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);

        private Timer _timer;
        private List<Processes> _running = new List<Processes>();

        public event EventHandler<List<Processes>> ProcessesClosed;

        public bool IsRunning => _timer != null;

        public static string ProcessesToString(Processes process)
        {
            switch (process)
            {
                case Processes.InternetExplorer: return "Internet Explorer";
                case Processes.FireFox: return "Firefox";
                default: return process.ToString();
            }
        }

        public void Start()
        {
            _running = GetRunning();
            _timer = new Timer(state => Check(), null, Interval, Interval);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Check()
        {
            List<Processes> running = GetRunning();
            List<Processes> closed = _running.Except(running).ToList();
            _running = running;
            if (closed.Count > 0)
            {
                ProcessesClosed?.Invoke(this, closed);
            }
        }

        private static List<Processes> GetRunning()
        {
            return ProcessNames.Where(p => Process.GetProcessesByName(p.Value).Length > 0).Select(p => p.Key).ToList();
        }
    }
}
