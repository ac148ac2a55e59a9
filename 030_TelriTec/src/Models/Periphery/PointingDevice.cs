/*
 * Describes one pointing device, storing caption and manufacturer as given. It turns numeric
 * interface and type codes into localized labels from the WPF application resources. Neither coded
 * setter checks for null, so each needs a numeric string; ushort.Parse throws on null, empty or
 * non-numeric text. Each assignment rebuilds its label array from Application.Current, which must
 * define every listed key. Only the label is kept, not the code.
 */
using TelriTec.Models.Interfaces;
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;

namespace TelriTec.Models.Periphery
{
    [StructLayout(LayoutKind.Sequential)]
    public class PointingDevice
    {
        private string _caption;
        private string _manufacturer;
        private string _deviceInterface;
        private string _pointingType;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; }
        }

        public string DeviceInterface
        {
            get { return _deviceInterface; }
            set {
                string[] deviceInterfaces = { Application.Current.FindResource("TelriTec.PointingDevice.Interface.Other") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.Unknown") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.Serial") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.PS2") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.Infrared") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.HPHIL") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.BusMouse") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.ADB") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.BusMouseDB9") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.BusMouseMicroDIN") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Interface.USB") as string};

                // Codes 160, 161 and 162 map to indexes 8, 9 and 10; any other code n maps to
                // index n - 1. Valid input is therefore "1" to "11" or "160" to "162". Example:
                // "4" selects index 3, the PS2 label, and "162" selects the USB label.
                if (ushort.Parse(value) == 160)
                    _deviceInterface = deviceInterfaces[8];
                else if (ushort.Parse(value) == 161)
                    _deviceInterface = deviceInterfaces[9];
                else if (ushort.Parse(value) == 162)
                    _deviceInterface = deviceInterfaces[10];
                else
                    _deviceInterface = deviceInterfaces[ushort.Parse(value) - 1];
            }
        }

        public string PointingType
        {
            get { return _pointingType; }
            set {
                string[] pointingTypes = { Application.Current.FindResource("TelriTec.PointingDevice.Type.Other") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.Unknown") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.Mouse") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.Trackball") as string,  
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.TrackPoint") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.GlidePoint") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.TouchPad") as string, 
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.TouchScreen") as string,
                    Application.Current.FindResource("TelriTec.PointingDevice.Type.MouseOpticalSensor") as string};

                // One-based like the interface codes but with no special cases, so valid input is
                // "1" to "9"; "3" selects index 2, the Mouse label.
                _pointingType = pointingTypes[ushort.Parse(value) - 1];
            }
        }
    }
}
