/*
 * Stops and restarts a fixed set of Windows services for PowerNow mode through
 * AbServiceController. The candidates are the listed names that exist and are running when
 * checked. GetServiceConfiguration stores them in AffectedServices and returns name and state
 * pairs for saving, and activatePowerNowModus stops that cached list. RestoreServiceStates later
 * starts each saved service that is not running.
 */
using System.Collections.Generic;
using System.Management;
using AbServiceManager;
using AbServiceManager.Model;
using AbLog.Interfaces;
using PowerNow.Model;

namespace PowerNow
{
    class PowerNowServiceManager
    {
        AbServiceController serviceController;
        string[] affectedServices = { "UxSms", "WSearch", "wuauserv", "Themes", "WerSvc", "W32Time", "SDRSVC", "defragsvc" };
        public List<WindowsService> AffectedServices { get; set; }
        private IAbLog log;

        public PowerNowServiceManager(IAbLog log)
        {
            this.log = log;
            this.serviceController = new AbServiceController(log);
        }

        #region Producing Methods
        internal void activatePowerNowModus()
        {
            // The list set by the last GetServiceConfiguration call is reused. Only a null or
            // empty list triggers a fresh lookup of running services.
            if (this.AffectedServices == null || this.AffectedServices.Count == 0)
            {
                this.AffectedServices = this.GetNormalServiceStates();
            }

            foreach(var service in this.AffectedServices)
            {
                service.Stop();
            }
        }

        internal CurrentService[] GetServiceConfiguration()
        {
            this.AffectedServices = this.GetNormalServiceStates();
            CurrentService[] sc = new CurrentService[this.AffectedServices.Count];
            for (int i = 0; i < this.AffectedServices.Count; i++)
            {
                // The state is stored as its ToString text, and RestoreServiceStates does not read
                // it back.
                sc[i] = new CurrentService()
                {
                    ServiceName = this.AffectedServices[i].Name,
                    Status = this.AffectedServices[i].State.ToString()
                };

            }

            return sc;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds a new list on each call, so services that are not running at that moment are left
        /// out and are never stopped or restored.
        /// </summary>
        private List<WindowsService> GetNormalServiceStates()
        {
            List<WindowsService> tempList = new List<WindowsService>();

            for (int i = 0; i < affectedServices.Length; i++)
            {
                //returns null if the service does not exist
                var service = serviceController.getService(affectedServices[i]);

                //Add services which are currently running to Tempory List for Users Affected Services.
                if (service != null && service.IsRunning)
                {
                    tempList.Add(service);

                    this.log.Info("add " + service.Name + " as candidate");
                }
            }
            return tempList;
        }
       
        internal void RestoreServiceStates(PowerNowConfiguration config)
        {
            // Only the saved names matter. Every non-null entry whose service exists and is not
            // running is started, whatever its stored Status. The null entry left by an inactive
            // save is skipped.
            foreach (CurrentService service in config.OldServiceConfiguration)
            {
                if (service != null)
                {
                    var windowsService = this.serviceController.getService(service.ServiceName);

                    //if is not Running, and the service was originally running, restore status.
                    if (windowsService != null && !windowsService.IsRunning)
                    {
                        windowsService.Start();
                    }
                }
            }
        }
        #endregion
    }
}
