/*
 * Toggles PowerNow mode and switches automatic app watching on or off. It reads the saved
 * configuration to decide which PowerNowManager calls to make and in what order. Each manager call
 * rewrites the saved configuration, so later steps see the state left by earlier ones.
 */
using AbCommons.Models;
using PowerNow.Model;

namespace PowerNow
{
    public class PowerNowController
    {
        private PowerNowManager manager;
        private AbLog.Interfaces.IAbLog log;

        public PowerNowController(AppInformation appInfo, AbLog.Interfaces.IAbLog log)
        {
            this.log = log;
            this.manager = new PowerNowManager(appInfo, log);
        }

        /// <summary>
        /// Works as a toggle. If the saved mode is off, it turns it on, stopping the watcher first
        /// when automatic mode was set. If the mode is on, it turns it off, except when switching
        /// from automatic to manual. Example: saved IsActive=false, IsAuto=true with fromAuto=false
        /// stops the watcher, then enables manual mode.
        /// </summary>
        public void ExecutePowerNowModus(bool fromAuto)
        {
            var currentConfig = this.getConfiguration();

            if (!currentConfig.IsActive) {

                if(currentConfig.IsAuto)
                {
                    this.DeactivateWatcher();
                }

                this.EnablePowerNowModus(fromAuto);
            }
            else
            {
                // Switching from automatic to manual keeps the mode on rather than turning it off.
                // The stored services are restored first, since stopping the watcher overwrites them.
                if(currentConfig.IsAuto && fromAuto == false)
                {
                    this.DisablePowerNowModus(true);
                    this.DeactivateWatcher();
                    this.EnablePowerNowModus(fromAuto);
                }
                else
                {
                    this.DisablePowerNowModus(fromAuto);
                }
               
            }
        }

        private void EnablePowerNowModus(bool fromAuto)
        {
            this.manager.EnablePowerNowModus(fromAuto);
        }


        private void DisablePowerNowModus(bool fromAuto)
        {
            this.manager.DisablePowerNowModus(fromAuto);
        }



        public PowerNowConfiguration getConfiguration()
        {
            return this.manager.loadConfiguration();
        }


        /// <summary>
        /// If manual mode is on, it is turned off first and services are restored, so the watcher
        /// starts from an inactive state. The handlers are attached to whichever watcher instance
        /// is current at this moment.
        /// </summary>
        public void ActivateWatcher(ProcessEventHandler CreationHandler, ProcessEventHandler DeletionHandler)
        {
            var config = this.getConfiguration();
            if(config.IsActive && !config.IsAuto)
            {
                this.DisablePowerNowModus(true);
            }
           
            this.manager.AddProcessCreationListener(CreationHandler);
            this.manager.AddProcessDeletionListener(DeletionHandler);

            this.manager.StartWatcher();
        }

       



        public void DeactivateWatcher()
        {
            this.manager.StopWatcher();
        }

    }
}
