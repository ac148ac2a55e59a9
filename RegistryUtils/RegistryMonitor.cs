using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace RegistryUtils
{
    /// <summary>
    /// What a RegistryMonitor reports.
    /// </summary>
    [Flags]
    public enum RegChangeNotifyFilter
    {
        /// <summary>A subkey is added or deleted.</summary>
        Key = 1,
        /// <summary>An attribute of the key changes.</summary>
        Attribute = 2,
        /// <summary>A value is added, deleted or changed.</summary>
        Value = 4,
        /// <summary>The key's security descriptor changes.</summary>
        Security = 8
    }

    /// <summary>
    /// Raises RegChanged whenever the watched key (and its subtree) changes, through the Windows registry
    /// change notification, on a background thread. Where that notification isn't available, Error is raised.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        private const int WaitForever = -1;

        private readonly RegistryKey _key;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;

        public RegistryMonitor(RegistryKey registryKey)
        {
            _key = registryKey ?? throw new ArgumentNullException(nameof(registryKey));
        }

        public RegChangeNotifyFilter RegChangeNotifyFilter { get; set; } = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Value;

        public event EventHandler<RegChangedEventArgs> RegChanged;

        public event ErrorEventHandler Error;

        public void Start()
        {
            if (_thread != null)
            {
                return;
            }
            _stop.Reset();
            _thread = new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor " + _key.Name };
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread == null)
            {
                return;
            }
            _stop.Set();
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
            _thread = null;
        }

        public void Dispose()
        {
            Stop();
            _stop.Dispose();
        }

        private void Monitor()
        {
            try
            {
                using (var changed = new AutoResetEvent(false))
                {
                    WaitHandle[] handles = { changed, _stop };
                    while (true)
                    {
                        int result = RegNotifyChangeKeyValue(_key.Handle, true, RegChangeNotifyFilter, changed.SafeWaitHandle, true);
                        if (result != 0)
                        {
                            throw new System.ComponentModel.Win32Exception(result);
                        }
                        if (WaitHandle.WaitAny(handles, WaitForever) == 1)
                        {
                            return;
                        }
                        RegChanged?.Invoke(this, new RegChangedEventArgs(_key.Name));
                    }
                }
            }
            catch (Exception exception)
            {
                Error?.Invoke(this, new ErrorEventArgs(exception));
            }
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool bWatchSubtree,
            RegChangeNotifyFilter dwNotifyFilter, SafeWaitHandle hEvent, bool fAsynchronous);

        /// <summary>
        /// The key that changed.
        /// </summary>
        public class RegChangedEventArgs : EventArgs
        {
            public RegChangedEventArgs(string keyName)
            {
                KeyName = keyName;
            }

            public string KeyName { get; }
        }
    }
}
