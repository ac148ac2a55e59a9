/*
 * Watches WMI for Win32_Process instances being created or deleted and re-raises each one as a
 * ProcessCreated or ProcessDeleted event that carries the process object. It can also report
 * whether any process named in the stored application list is running, by querying Win32_Process
 * once per entry. The list comes from an AutoListManager built in the constructor. Events are
 * delivered only after the owner calls the inherited Start.
 */
using System;
using System.Collections.Generic;
using System.Management;
using AbLog.Interfaces;
using AbCommons;
using AbCommons.Models;
using PowerNow.Model;
using AbCommons.Helper;

namespace PowerNow
{
    public delegate void ProcessEventHandler(ManagementBaseObject win32Process);
    
    class ApplicationWatcher : ManagementEventWatcher
    {
        /// <summary>
        /// WITHIN 1 asks WMI to poll for changes every second. The __CLASS test drops modification
        /// events, so only process starts and exits arrive.
        /// </summary>
        private static readonly string WMI_OPER_EVENT_QUERY = 
           ("SELECT * FROM __InstanceOperationEvent WITHIN " + 1 + " WHERE TargetInstance ISA 'Win32_Process' "
        + "and (__CLASS = '__InstanceCreationEvent' or __CLASS = '__InstanceDeletionEvent')");


        private AutoListManager appManager;     
        public event ProcessEventHandler ProcessCreated;
        public event ProcessEventHandler ProcessDeleted;


        public ApplicationWatcher(AppInformation appInfo, IAbLog log) : base()
        {
            this.appManager = new AutoListManager(appInfo, log);
           
            try
            {
                this.Query.QueryLanguage = "WQL";
                this.Query.QueryString = WMI_OPER_EVENT_QUERY;

                this.EventArrived += new EventArrivedEventHandler(Watcher_EventArrived);
            }
            catch (TypeInitializationException)
            { }
        }

        public bool isAppRunning()
        {
            List<ApplicationEntry> appList = appManager.getCurrentApplicationEntries();
            for (int i = 0; i < appList.Count; i++)
            {
                // Backslashes are doubled and single quotes are escaped so the name fits inside
                // the WQL string literal. A null name becomes an empty string.
                string appName = (appList[i].ApplicationName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Process WHERE Name = '" + appName + "'");
                ManagementObjectCollection collection = searcher.Get();
                foreach (ManagementObject service in collection)
                {
                    Console.WriteLine("Name : {0}     Description : {1}", service["Name"], service["Description"]);
                    // Returns on the first matching process for any entry. An empty list, or no
                    // match for any entry, gives false.
                    return true;
                }

            }
            return false;
        }

        private void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // get the Win32 process
            string eventType = e.NewEvent.ClassPath.ClassName;
            // TargetInstance holds the process snapshot. An event without one is ignored.
            ManagementBaseObject win32Process = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (win32Process == null)
            {
                return;
            }

            if (eventType == "__InstanceCreationEvent")
            {              
               if(ProcessCreated != null)
                {
                    ProcessCreated(win32Process);
                }
            }
            else if (eventType == "__InstanceDeletionEvent")
            {
                if (ProcessDeleted != null) 
                { 
                    ProcessDeleted(win32Process);
                }
            }
          
        }
    }
}
