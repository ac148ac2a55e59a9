/*
 * Describes one graphics adapter: caption, color depth, memory, current resolution, color count
 * and refresh rate, plus driver and mode text. Architecture and Type arrive as numeric code
 * strings. They become localized labels by indexing arrays of WPF application resources, so
 * setting them needs a running application that defines every listed key. Other strings store null
 * as empty, and numeric fields are kept unchanged. The arrays are rebuilt on each assignment, and
 * only the label is kept, not the code.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace TelriTec.Models.Hardware
{
    [StructLayout(LayoutKind.Sequential)]
    public class GraphicController
    {
        private string _caption;
        private uint _bitsPerPixel;
        /// <summary>
        /// Stored exactly as assigned; no unit conversion happens here.
        /// </summary>
        private uint _ram;
        private uint _currentHorizontalResolution;
        private uint _currentVerticalResolution;
        private ulong _currentNumberOfColors;
        private uint _currentRefreshRate;

        private string _driverVersion;
        private string _architecture;
        private string _type;
        private string _installedDisplayDrivers;
        private string _videoModeDescription;

        public string Caption
        {
            get { return _caption; }
            set
            {
                // Null becomes an empty string; DriverVersion, InstalledDisplayDrivers and
                // VideoModeDescription follow the same rule.
                if (value != null)
                {
                    _caption = value;
                }
                else
                {
                    _caption = "";
                }
            }
        }

        public uint BitsPerPixel
        {
            get { return _bitsPerPixel; }
            set { _bitsPerPixel = value; }
        }

        public uint RAM
        {
            get { return _ram; }
            set { _ram = value; }
        }

        public uint CurrentHorizontalResolution
        {
            get { return _currentHorizontalResolution; }
            set { _currentHorizontalResolution = value; }
        }

        public uint CurrentVerticalResolution
        {
            get { return _currentVerticalResolution; }
            set { _currentVerticalResolution = value; }
        }

        public ulong CurrentNumberOfColors
        {
            get { return _currentNumberOfColors; }
            set { _currentNumberOfColors = value; }
        }

        public uint CurrentRefreshRate
        {
            get { return _currentRefreshRate; }
            set { _currentRefreshRate = value; }
        }

        public string DriverVersion
        {
            get { return _driverVersion; }
            set
            {
                if (value != null)
                {
                    _driverVersion = value;
                }
                else
                {
                    _driverVersion = "";
                }
            }
        }

        public string Architecture
        {
            get { return _architecture; }
            set
            {
                if(value != null)
                {
                    // Thirteen labels in code order: position i holds the label for code i + 1,
                    // and the last entry also serves code 160.
                    string[] arch = { Application.Current.FindResource("TelriTec.Graphic.Architecture.Other") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.Unknown") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.CGA") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.EGA") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.VGA") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.SVGA") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.MDA") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.HGC") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.MCGA") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.8514A") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.XGA") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.LinearFrameBuffer") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Architecture.PC98") as string};
                    
                    // Code 160 maps to index 12; any other code n maps to index n - 1, so "1"
                    // gives the Other label and "5" gives index 4, the VGA label. Valid input is
                    // "1" to "13" or "160". UInt16.Parse throws on text that is negative or not a
                    // number.
                    _architecture = UInt16.Parse(value) == 160 ? arch[12] : arch[UInt16.Parse(value) - 1];
                }
                else
                {
                    _architecture = "";
                }
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (value != null)
                {
                    // Thirteen memory-type labels, one-based like Architecture but with no special
                    // codes.
                    string[] types = { Application.Current.FindResource("TelriTec.Graphic.Types.Other") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.Unknown") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Types.VRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.DRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.SRAM") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Types.WRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.EDORAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.BurstSynchronousDRAM") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Types.PipelinedBurstSRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.CDRAM") as string,
                        Application.Current.FindResource("TelriTec.Graphic.Types.3DRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.SDRAM") as string, 
                        Application.Current.FindResource("TelriTec.Graphic.Types.SGRAM") as string};
                    
                    // Valid codes are "1" to "13": "3" selects index 2, the VRAM label, and "13"
                    // selects the SGRAM label.
                    _type = value != null ? types[UInt16.Parse(value) - 1] : null;
                }
                else
                {
                    _type = "";
                }
            }
        }

        public string InstalledDisplayDrivers
        {
            get { return _installedDisplayDrivers; }
            set
            {
                if (value != null)
                {
                    _installedDisplayDrivers = value;
                }
                else
                {
                    _installedDisplayDrivers = "";
                }
            }
        }

        public string VideoModeDescription
        {
            get { return _videoModeDescription; }
            set
            {
                if (value != null)
                {
                    _videoModeDescription = value;
                }
                else
                {
                    _videoModeDescription = "";
                }
            }
        }
    }
}
