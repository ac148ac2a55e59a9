/*
 * Holds one battery's readings and converts raw values as they are assigned. Null strings become
 * empty strings, and the numeric status code becomes a localized label looked up in the WPF
 * application resources. Capacity and voltage are divided by 1000 before storage. Because
 * conversion happens in the setters, each getter returns the converted value and the raw input is
 * not kept. Sequential layout fixes the field order for marshalling.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;

namespace TelriTec.Models.Hardware
{
    [StructLayout(LayoutKind.Sequential)]
    public class Battery
    {
        private string _name;
        private string _description;
        private string _chemistry;
        private string _status;
        private uint _capacity;
        private ulong _voltage;
        private string _deviceId;

        public Battery()
        {
            
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Null is stored as an empty string, so readers see no null after an assignment;
                // Description, Chemistry and DeviceId follow the same rule.
                if (value != null)
                {
                    _name = value;
                }
                else
                {
                    _name = "";
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (value != null)
                {
                    _description = value;
                }
                else
                {
                    _description = "";
                }
            }
        }

        public string Chemistry
        {
            get { return _chemistry; }
            set
            {
                if (value != null)
                {
                    _chemistry = value;
                }
                else
                {
                    _chemistry = "";
                }
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                if (value != null)
                {
                    // Built on every assignment from Application.Current, so the setter needs a
                    // running WPF application that defines each key. FindResource throws when a
                    // key is missing, and 'as string' yields null for a resource that is not a
                    // string.
                    string[] status = { Application.Current.FindResource("TelriTec.Status.Battery.IsCharging") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.ConnectedToAC") as string, 
                        Application.Current.FindResource("TelriTec.Status.Battery.FullyCharged") as string, 
                        Application.Current.FindResource("TelriTec.Status.Battery.Low") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.Critical") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.Charging") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.ChargingHigh") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.ChargingLow") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.ChargingCritical") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.Undefined") as string,
                        Application.Current.FindResource("TelriTec.Status.Battery.PartiallyCharged") as string};

                    // The status code is one-based: "1" selects the first entry and "11" the last,
                    // so valid input is "1" to "11". Int16.Parse throws on text that is not a
                    // number.
                    _status = status[Int16.Parse(value) - 1];
                }
                else
                {
                    _status = "";
                }
            }
        }

        public uint Capacity
        {
            get { return _capacity; }
            // Integer division truncates: assigning 12345 stores 12, and any value below 1000
            // stores 0.
            set { _capacity = (value / 1000); }
        }

        public ulong Voltage
        {
            get { return _voltage; }
            // Same truncating division as Capacity, on a ulong: assigning 11100 stores 11.
            set { _voltage = (value / 1000); }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set
            {
                if (value != null)
                {
                    _deviceId = value;
                }
                else
                {
                    _deviceId = "";
                }
            }
        }
    }
}
