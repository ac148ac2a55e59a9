/*
 * Carries out PowerNow mode changes and keeps their state in a JSON configuration file under the
 * application's local data folder. Enabling first saves a snapshot of the running services to the
 * file, then stops those services and clears memory. Disabling reads that snapshot back and
 * restarts the listed services. The watcher part starts and stops the process watcher, records the
 * automatic flag, and enables the mode at once when a listed application is already running. Every
 * save replaces the whole file with a new configuration object.
 */
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Interfaces;
using MemoryOptimizer;
using PowerNow.Model;
using System;
using System.IO;

namespace PowerNow
{
    class PowerNowManager
    {
        private PowerNowServiceManager powerNowServiceManager;
        /// <summary>
        /// StopWatcher disposes the watcher and replaces it with a fresh, unstarted one without
        /// listeners; the controller adds them again before each Start.
        /// </summary>
        private ApplicationWatcher appWatcher;
        private AppInformation appInfo;
        private MemoryOptimizerController memoryController;

        private const string filename = "\\PowerNowConfiguration.json";

        private string folderPath;
        private IAbLog log;

        public PowerNowManager(AppInformation appInfo, IAbLog log)
        {
            this.log = log;
            this.appInfo = appInfo;
            this.powerNowServiceManager = new PowerNowServiceManager(log);
            this.appWatcher = new ApplicationWatcher(appInfo, log);
            this.folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);
            memoryController = new MemoryOptimizerController(appInfo, log);
        }

        #region Automation

        internal void StartWatcher()
        {
            this.appWatcher.Start();
            this.log.Info("PowerNow AppWatcher activated.");

            // The configuration is saved as inactive but automatic before the running check, so
            // that enabling below can overwrite it with an active automatic configuration.
            this.SaveConfiguration(false, true);
            if(this.appWatcher.isAppRunning())
            {
                //activate due to appstart.
                this.EnablePowerNowModus(true);
            }
        }


        /// <summary>
        /// Disposes the watcher and prepares a new instance for a later Start.
        /// </summary>
        internal void StopWatcher()
        {
            this.appWatcher.Dispose();
            this.appWatcher = new ApplicationWatcher(this.appInfo, this.log);
            this.log.Info("PowerNow AppWatcher deactivated.");
            // Saves an inactive, manual configuration, which also drops any stored service
            // snapshot. Callers that need the snapshot must restore services before calling this.
            this.SaveConfiguration(false, false);
        }


        internal void AddProcessCreationListener(ProcessEventHandler handler)
        {
            this.appWatcher.ProcessCreated += handler;
            this.log.Info("PowerNow ServiceCreation listener registered.");
        }

        internal void AddProcessDeletionListener(ProcessEventHandler handler)
        {
            this.appWatcher.ProcessDeleted += handler;
            this.log.Info("PowerNow ServiceDeletion listener registered.");
        }
        #endregion

        #region PowerNow Modus

        internal void EnablePowerNowModus(bool isAuto)
        {
            // The snapshot must be taken before services are stopped. GetServiceConfiguration
            // records the running services and also sets the list that activatePowerNowModus then
            // stops.
            this.SaveConfiguration(true, isAuto);
            this.powerNowServiceManager.activatePowerNowModus();

            this.memoryController.clearMemory();

            this.log.Info("PowerNow Modus enabled.");

            

        }

        internal void DisablePowerNowModus(bool fromAuto)
        {
            var config = this.loadConfiguration();
            // Restarts the services that were stored when the mode was enabled, then saves an
            // inactive configuration that no longer holds them.
            this.powerNowServiceManager.RestoreServiceStates(config);
            this.log.Info("PowerNow Modus disabled.");
            this.SaveConfiguration(false, fromAuto);
        }


        private void SaveConfiguration(bool isActive, bool isAuto)
        {
            PowerNowConfiguration config = new PowerNowConfiguration();
            config.IsActive = isActive;
            config.LastActivation = DateTime.Now;
            config.IsAuto = isAuto;


            // An active save captures the affected services that are running now. An inactive save
            // stores a one-element array whose entry is null, and RestoreServiceStates skips that
            // entry.
            if (isActive == true)
            {                
                config.OldServiceConfiguration = this.powerNowServiceManager.GetServiceConfiguration();
            }
            else
            {
                //deactivate
                config.OldServiceConfiguration = new CurrentService[1];
            }

            this.WriteAndSaveToJson(config);
            this.log.Info("PowerNow Modus Configuration overwritten.");
        }
        #endregion


        /// <summary>
        /// True only when the saved mode is active and its automatic flag equals isAuto. For
        /// example, IsActive=true with IsAuto=false gives true for isAuto=false and false for
        /// isAuto=true.
        /// </summary>
        internal bool isActive(bool isAuto)
        {
            var currentConfig = this.loadConfiguration();
            if (isAuto)
            {
                if (currentConfig.IsActive == true && currentConfig.IsAuto == true)
                {
                    return true;
                }
            }
            else
            {
                if (currentConfig.IsActive == true && currentConfig.IsAuto == false)
                {
                    return true;
                }
            }
            return false;
        }

        #region Producing methods
        //Json
        private void WriteAndSaveToJson(PowerNowConfiguration config)
        {
			SerializationHelper.JsonSerializeToFile(config, this.folderPath + filename);
		}
        internal PowerNowConfiguration loadConfiguration()
        {
            

            // A missing folder or file is replaced by a default configuration (inactive, manual,
            // empty snapshot), which is then read back through this same method.
            if (Directory.Exists(folderPath) && System.IO.File.Exists(folderPath + filename))
            {
                return SerializationHelper.JsonDeserializeFromFile<PowerNowConfiguration>(folderPath + filename);
            }
            else
            {
                this.WriteAndSaveToJson(new PowerNowConfiguration());
                this.log.Info("PowerNow Configuration loaded.");
                return this.loadConfiguration();
            }




		}

		#endregion
	}
}
