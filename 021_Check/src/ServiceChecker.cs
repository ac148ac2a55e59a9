/*
 * Checks that the Windows services named Schedule, Winmgmt and VSS are running and not disabled,
 * and starts them when asked. The constructor takes one snapshot of the installed services and
 * keeps a controller for each of these names, or null when no service has that name. Each query or
 * start method throws ApplicationException when its controller is null, so callers must be ready
 * for a missing service. The start methods use ServiceHelper to force Automatic start mode and to
 * read the registry for the disabled check.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace Check
{
    public class ServiceChecker
    {
        /// <summary>
        /// These three are set only in the constructor. Each stays null when no installed service
        /// has that exact name, which is why every public method checks for null first.
        /// </summary>
        private ServiceController schedular;
        private ServiceController wmi;
        private ServiceController shadow;
        public ServiceChecker()
        {
            // The list is taken once, so a service installed after construction is never seen by
            // this instance.
            List<ServiceController> lscs = new List<ServiceController>(ServiceController.GetServices());
            schedular =  lscs.Find(delegate(ServiceController p)
           {
               // String.Equals here is ordinal and case-sensitive, so a service reported as
               // "schedule" would not match.
               return p.ServiceName.Equals("Schedule");
           });
            wmi = lscs.Find(delegate(ServiceController p)
           {
               return p.ServiceName.Equals("Winmgmt");
           });
            shadow= lscs.Find(delegate(ServiceController p)
           {
               return p.ServiceName.Equals("VSS");
           });
        }

        public bool IsShadowCopyStarted()
        {
            if (shadow == null)
            {
                throw new ApplicationException("Service not found!");
            }
            // Only Running counts as started; StartPending, Paused or Stopped all return false.
            if (shadow !=null && shadow.Status == ServiceControllerStatus.Running)
            {
                return true;
            }
            return false;
            
        }

        public bool IsSchedularStarted()
        {
            if (schedular == null)
            {
                throw new ApplicationException("Service not found!");
            }
            if (schedular.Status == ServiceControllerStatus.Running)
            {
                return true;
            }
            return false;
        }

        public bool IsWmiStarted()
        {
            if (wmi == null)
            {
                throw new ApplicationException("Service not found!");
            }
            if (wmi.Status == ServiceControllerStatus.Running)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This returns true for any start mode except disabled, so a manual-start service also
        /// passes.
        /// </summary>
        public bool IsSchedularAutoStart()
        {
            if (schedular == null)
            {
                throw new ApplicationException("Service not found!");
            }
            return !ServiceHelper.serviceDisabled(schedular);
        }

        public bool IsWmiAutoStart()
        {
            if (wmi == null)
            {
                throw new ApplicationException("Service not found!");
            }
            return !ServiceHelper.serviceDisabled(wmi);
        }

        public bool IsShadowAutoStart()
        {
            if (shadow == null)
            {
                throw new ApplicationException("Service not found!");
            }
            return !ServiceHelper.serviceDisabled(shadow);
        }

        /// <summary>
        /// Exceptions from ChangeStartMode, Start or WaitForStatus propagate to the caller rather
        /// than becoming a false result.
        /// </summary>
        public bool StartSchedular()
        {
            if (schedular == null)
            {
                throw new ApplicationException("Service not found!");
            }
            // It returns true at once only when the service is both not disabled and running. In
            // every other case it forces Automatic start mode, even if the service is already
            // running.
            if (!this.IsSchedularAutoStart() || schedular.Status != ServiceControllerStatus.Running)
            {
                // The start mode is changed before Start because a disabled service cannot be
                // started.
                ServiceHelper.ChangeStartMode(schedular, ServiceStartMode.Automatic); 
                if (schedular.Status != ServiceControllerStatus.Running)
                {
                    // Start only sends the request, so wait until the service reports running.
                    // A start that takes longer than 30 seconds throws TimeoutException.
                    schedular.Start();
                    schedular.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                // WaitForStatus refreshes Status, so this check sees the current state.
                if (!ServiceHelper.serviceDisabled(schedular) && schedular.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                // False means the registry still reports the service as disabled, or the service
                // is not running after the wait.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This follows the same steps as StartSchedular, applied to the Winmgmt controller.
        /// </summary>
        public bool StartWmi()
        {
            if (wmi == null)
            {
                throw new ApplicationException("Service not found!");
            }
            if (!this.IsWmiAutoStart() ||wmi.Status != ServiceControllerStatus.Running)
            {
                ServiceHelper.ChangeStartMode(wmi, ServiceStartMode.Automatic); 
                if (wmi.Status != ServiceControllerStatus.Running)
                {
                    wmi.Start();
                    // This is the same 30-second limit; a slower start throws TimeoutException.
                    wmi.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                if (!ServiceHelper.serviceDisabled(wmi) && wmi.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// This follows the same steps as StartSchedular, applied to the VSS controller.
        /// </summary>
        public bool StartShadow()
        {
            if (shadow == null)
            {
                throw new ApplicationException("Service not found!");
            }
            if (!this.IsShadowAutoStart() || shadow.Status != ServiceControllerStatus.Running)
            {
                ServiceHelper.ChangeStartMode(shadow, ServiceStartMode.Automatic); 
                if (shadow.Status != ServiceControllerStatus.Running)
                {
                    shadow.Start();
                    shadow.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
                // The service only counts as started when the registry no longer shows it disabled
                // and it reports Running.
                if (!ServiceHelper.serviceDisabled(shadow) && shadow.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        
    }
}
