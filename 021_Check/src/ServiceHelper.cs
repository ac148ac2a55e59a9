/*
 * Handles a Windows service's start configuration in two ways: it changes the start type through
 * the advapi32 service control manager calls, and it reads the service's registry Start value to
 * decide whether the service is disabled. ChangeStartMode opens the manager, opens the service
 * with query and change rights, and calls ChangeServiceConfig so that only the start type changes.
 * Both methods identify the service only by ServiceController.ServiceName.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Check
{
    public static class ServiceHelper
    {
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig",
         CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern Boolean ChangeServiceConfig(
          IntPtr hService,
          UInt32 nServiceType,
          UInt32 nStartType,
          UInt32 nErrorControl,
          String lpBinaryPathName,
          String lpLoadOrderGroup,
          IntPtr lpdwTagId,
          [In] char[] lpDependencies,
          String lpServiceStartName,
          String lpPassword,
          String lpDisplayName);
        /// <summary>
        /// When this value is passed for a numeric parameter of ChangeServiceConfig, the current
        /// setting is kept. The null string and pointer arguments likewise leave their settings
        /// unchanged.
        /// </summary>
        private const UInt32 SERVICE_NO_CHANGE = 4294967295;
        private const UInt32 SERVICE_QUERY_CONFIG = 0x00000001;
        private const UInt32 SERVICE_CHANGE_CONFIG = 0x00000002;
        /// <summary>
        /// Requesting full access to the manager normally needs administrative rights. Without them
        /// OpenSCManager returns zero and ChangeStartMode throws.
        /// </summary>
        private const UInt32 SC_MANAGER_ALL_ACCESS = 0x000F003F;
        [DllImport("advapi32.dll", EntryPoint = "OpenService",
         CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr OpenService(IntPtr hSCManager,
          string lpServiceName, uint dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW",
         ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenSCManager(String machineName,
          String databaseName, UInt32 dwAccess);
      

        public static void ChangeStartMode(ServiceController svc,
          ServiceStartMode mode)
        {
            IntPtr scManagerHandle = OpenSCManager(null, null,
              SC_MANAGER_ALL_ACCESS);
            if (scManagerHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Manager Error");
            }
            IntPtr serviceHandle = OpenService(scManagerHandle,
              svc.ServiceName,
              SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG);
            if (serviceHandle == IntPtr.Zero)
            {
                throw new ExternalException("Open Service Error");
            }
            // The mode is cast directly to the native start type; this works because
            // ServiceStartMode values match the Win32 constants, so Automatic passes 2.
            bool result = ChangeServiceConfig(serviceHandle,
              SERVICE_NO_CHANGE, (UInt32)mode, SERVICE_NO_CHANGE,
              null, null, IntPtr.Zero,
              null, null, null, null);
            if (result == false)
            {
                // The error must be read right after the failing call. SetLastError = true on the
                // import keeps it available.
                int nError = Marshal.GetLastWin32Error();
                Win32Exception win32Exception = new Win32Exception(nError);
                throw new ExternalException("Could not change service start type: "
                           + win32Exception.Message);
            }

        }
        /// <summary>
        /// It returns false for a null controller, a missing key or a missing Start value, so
        /// anything unreadable counts as not disabled.
        /// </summary>
        public static bool serviceDisabled(ServiceController controller)
        { 
            if(controller==null)
            {
                return false;
            }
            RegistryKey serviceRegistryKey = Registry.LocalMachine;
            string serviceName = "SYSTEM\\CurrentControlSet\\services\\"+controller.ServiceName;
            // The key is opened read-only (false), so this check never needs write access to the
            // registry.
            RegistryKey registryKey = serviceRegistryKey.OpenSubKey(serviceName, false);
            if(registryKey!=null)
            { 
                object startValue = registryKey.GetValue("Start");
                // The value is compared as a string so a stored DWORD matches. For example,
                // Start=2 gives false and Start=4 gives true.
                if (startValue != null && startValue.ToString() == "4")
                {
                    return true;
                    
                }
            }
            return false;
        }
        
       
    }
}
