/*
 * Waits for a drive to be plugged in while the view is shown and reports it through Ready as a
 * logical disk. A drive detector is created on Loaded and disposed on Unloaded. Each arrival is
 * matched against the current disk list inside a Dispatcher.Invoke call.
 */
using System.Windows.Input;
using System;
using DeviceNotificationService;
using System.Windows;
using System.Windows.Controls;

namespace Backup.View.Views
{
    public partial class DetectUSB : UserControl
    {
        public DetectUSB()
        {
            InitializeComponent();
        }

        public delegate void DetectUSBReady(object sender, LogicalDisk disk);

        public event EventHandler NaviBack;
        public event DetectUSBReady Ready;

        private DriveDetector m_detector;


        private void m_detector_DeviceArrived(object sender, string drive)
        {
            Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
            {
                LogicalDisk foundDrive = null;

                // A disk qualifies only if its device ID matches the arrived drive and it has a
                // volume serial number. If several qualify, the last one wins; if none does, Ready
                // is not raised.
                foreach (LogicalDisk disk in Utils.GetDisks(true))
                {
                    if (disk.DeviceID == drive && disk.HasVolumeSerialNumber)
                        foundDrive = disk;
                }

                if(foundDrive != null && Ready != null) 
                    Ready(this, foundDrive);

            }));
        }

        private void BackArrow_Back(object sender, MouseButtonEventArgs e)
        {
            if(NaviBack != null)
                NaviBack(this, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_detector = new DriveDetector();
            m_detector.DeviceArrived += m_detector_DeviceArrived;
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            m_detector.DeviceArrived -= m_detector_DeviceArrived;
            m_detector.Dispose();
        }
    }
}
