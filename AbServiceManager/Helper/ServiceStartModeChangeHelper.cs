using Microsoft.Win32;

namespace AbServiceManager.Helper
{
    /// <summary>
    /// The delayed start of an automatic service, which WMI does not report: the DelayedAutostart
    /// value of the service's key.
    /// </summary>
    public class ServiceStartModeChangeHelper
    {
        private const string ServicesKey = @"SYSTEM\CurrentControlSet\Services\";
        private const string DelayedAutostartValue = "DelayedAutostart";

        public bool GetServiceDelayedAutostart(string serviceName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + serviceName))
            {
                object value = key?.GetValue(DelayedAutostartValue);
                return value != null && value.ToString() == "1";
            }
        }

        public void SetServiceDelayedAutostart(string serviceName, bool delayed)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKey + serviceName, true))
            {
                key?.SetValue(DelayedAutostartValue, delayed ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
