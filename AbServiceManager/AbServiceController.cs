using System;
using System.Collections.Generic;
using System.Management;
using AbLog.Interfaces;
using AbServiceManager.Model;

namespace AbServiceManager
{
    /// <summary>
    /// Reads the installed Windows services through WMI (Win32_Service) and reports their changes.
    /// </summary>
    public class AbServiceController
    {
        private const string ServiceChangeQuery =
            "SELECT * FROM __InstanceModificationEvent WITHIN 1 WHERE TargetInstance ISA 'Win32_Service'";

        private readonly IAbLog log;
        private ManagementEventWatcher watcher;

        public AbServiceController(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// The service with this name, or null when it is not installed or can't be read.
        /// </summary>
        public WindowsService getService(string name)
        {
            try
            {
                string query = "SELECT * FROM Win32_Service WHERE Name = '" + name.Replace("'", "\\'") + "'";
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject service in searcher.Get())
                    {
                        return WindowsService.FromManagementObject(service);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Service " + name + " could not be read: " + e.Message);
            }
            return null;
        }

        public List<WindowsService> getAllServices()
        {
            List<WindowsService> services = new List<WindowsService>();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service"))
            {
                foreach (ManagementBaseObject service in searcher.Get())
                {
                    services.Add(WindowsService.FromManagementObject(service));
                }
            }
            return services;
        }

        /// <summary>
        /// The handler gets every change of a service; the event's "TargetInstance" is the changed
        /// Win32_Service.
        /// </summary>
        public void registerServiceChangeEvent(EventArrivedEventHandler handler)
        {
            if (watcher == null)
            {
                watcher = new ManagementEventWatcher(new WqlEventQuery(ServiceChangeQuery));
                watcher.EventArrived += handler;
                watcher.Start();
            }
            else
            {
                watcher.EventArrived += handler;
            }
        }

        public void unregisterServiceChangeEvent(EventArrivedEventHandler handler)
        {
            if (watcher != null)
            {
                watcher.EventArrived -= handler;
                watcher.Stop();
                watcher.Dispose();
                watcher = null;
            }
        }
    }
}
