using System;
using System.Management;

namespace DeviceNotificationService
{
    /// <summary>
    /// Raises DeviceArrived with the drive name (for example "E:") when a volume arrives, as WMI's
    /// Win32_VolumeChangeEvent reports it (USB sticks and disks being plugged in).
    /// </summary>
    public class DriveDetector : IDisposable
    {
        private readonly ManagementEventWatcher _watcher;

        public event EventHandler<string> DeviceArrived;

        public DriveDetector()
        {
            _watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2"));
            _watcher.EventArrived += (sender, e) =>
            {
                var handler = DeviceArrived;
                if (handler != null) handler(this, (string)e.NewEvent["DriveName"]);
            };
            _watcher.Start();
        }

        public void Dispose()
        {
            _watcher.Stop();
            _watcher.Dispose();
        }
    }
}
