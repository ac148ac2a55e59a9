/*
 * Models one onboard device for display. Caption, Description and Manufacturer store null as an
 * empty string, while Type turns a numeric type code given as text into a localized name from the
 * WPF application resources. The class is internal, so only its own assembly can use it.
 */
using System.Windows;

namespace TelriTec.Models.Hardware
{
    internal class OnboardDevice
    {
        private string _caption;
        private string _description;
        private string _type;
        private string _manufacturer;

        public string Caption
        {
            get { return _caption; }
            set
            {
                if (value != null)
                {
                    _caption = value;
                }
                else
                {
                    _caption = "";
                };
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
                };
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                // The table is indexed from code 1, so its order must follow the codes.
                string[] onboardTypes = {
                    Application.Current.FindResource("TelriTec.Onboard.Types.Other").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.Unknown").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.Video").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.SCSIController").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.Ethernet").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.TokenRing").ToString(),
                    Application.Current.FindResource("TelriTec.Onboard.Types.Sound").ToString()
                };
                // Codes 1 to 7 map to entry code minus 1, so "3" gives the Video text; 0 and codes
                // above 7 fall back to the Unknown entry at index 1. Unlike the other setters
                // there is no null check: ushort.Parse throws for null, non-numeric or
                // out-of-range text, leaving _type unchanged.
                _type = (ushort.Parse(value) >= 1 && ushort.Parse(value) <= onboardTypes.Length) ? onboardTypes[ushort.Parse(value) - 1] : onboardTypes[1];
            }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                if (value != null)
                {
                    _manufacturer = value;
                }
                else
                {
                    _manufacturer = "";
                };
            }
        }
    }
}
