/*
 * Gathers hardware, software and peripheral details from Windows Management Instrumentation (WMI)
 * and copies them into model objects. Each public method opens one WMI class, or two or three for
 * the operating system and virtual memory. It walks that class's instances, reads properties one
 * at a time through InfoHelper.getWMIObject, and returns either a single model or a list with one
 * entry per instance. The only state the methods share is the log passed to the constructor, which
 * every read and every error message uses. The methods do not call one another. getVirtualMemory
 * alone writes to WMI: it switches automatic page file management off for the duration of its
 * reads and then tries to switch it back on.
 */
using TelriTec.Helper;
using TelriTec.Models.Hardware;
using TelriTec.Models.Interfaces;
using TelriTec.Models.Periphery;
using TelriTec.Models.Software;
using AbLog.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;

namespace TelriTec
{
    /// <summary>
    /// One class serves all three information interfaces. No result is cached, so every call
    /// queries WMI again and reflects the machine's state at that moment.
    /// </summary>
    public class InfoManager : IHardwareInformation, ISoftwareInformation, IPeripheryInformation
    {
        /// <summary>
        /// Set once by the constructor. It is passed to every property read and to SmartDataHelper,
        /// and it receives the message written when a WMI query fails.
        /// </summary>
        private IAbLog log;

        public InfoManager(IAbLog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Returns exactly one Battery whether the machine reports several batteries or none. With
        /// no Win32_Battery instances, the freshly constructed Battery comes back with default
        /// values.
        /// </summary>
        public Battery getBattery()
        {
            Battery battery = new Battery();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_Battery");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    battery.Name = InfoHelper.getWMIObject<string>(mo, "Name", log);
                    // Chemistry is the only numeric code in this method that a helper turns into
                    // text. BatteryStatus below is kept as the decimal text of its raw number.
                    battery.Chemistry = InfoHelper.convertChemistryToString(InfoHelper.getWMIObject<UInt16>(mo, "Chemistry", log));
                    battery.DeviceId = InfoHelper.getWMIObject<string>(mo, "DeviceId", log);
                    battery.Capacity = InfoHelper.getWMIObject<UInt32>(mo, "DesignCapacity", log);
                    battery.Voltage = InfoHelper.getWMIObject<UInt64>(mo, "DesignVoltage", log);
                    battery.Status = InfoHelper.getWMIObject<UInt16>(mo, "BatteryStatus", log).ToString();
                    // Leaves the loop after the first instance, so values from a second battery
                    // never overwrite those of the first.
                    break;
                }
            }
            catch (ManagementException mex)
            {
                // Only ManagementException is caught. The log line joins the WMI class name with
                // the exception's ErrorInformation, and the battery is returned with whatever
                // fields were set before the failure.
                log.Info("Win32_Battery - " + mex.ErrorInformation);
                return battery;
            }

            return battery;
        }


        /// <summary>
        /// Builds one Memory per Win32_PhysicalMemory instance, in the order WMI enumerates them.
        /// An empty list means either no modules were reported or the query failed before the first
        /// module was read.
        /// </summary>
        public List<Memory> getMemory()
        {
            List<Memory> result = new List<Memory>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_PhysicalMemory");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    // Creating a new object on each pass keeps each module's values separate.
                    // Reusing a single instance would leave every list entry pointing at the last
                    // module.
                    Memory memory = new Memory();
                    memory.Size = InfoHelper.getWMIObject<UInt64>(mo, "Capacity", log);
                    memory.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    memory.ClockSpeed = InfoHelper.getWMIObject<UInt32>(mo, "ConfiguredClockSpeed", log);
                    memory.DeviceLocator = InfoHelper.getWMIObject<string>(mo, "DeviceLocator", log);
                    memory.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    // MemoryType is stored as the decimal text of its UInt16 code, so a code of 5
                    // becomes "5" rather than a type name.
                    memory.MemoryType = InfoHelper.getWMIObject<UInt16>(mo, "MemoryType", log).ToString();
                    memory.Speed = InfoHelper.getWMIObject<UInt32>(mo, "Speed", log);
                    memory.Tag = InfoHelper.getWMIObject<string>(mo, "Tag", log);
                    result.Add(memory);
                }
            }
            catch (ManagementException mex)
            {
                // Entries added before the exception stay in the list, so the caller receives a
                // partial result rather than an empty one.
                log.Info("Win32_PhysicalMemory - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One Processor per Win32_Processor instance, so a machine with several sockets yields
        /// several entries. Core and logical processor counts are kept per entry and never summed
        /// here.
        /// </summary>
        public List<Processor> getProcessor()
        {
            List<Processor> result = new List<Processor>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_Processor");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    Processor proc = new Processor();
                    // Architecture keeps the numeric code rendered as text; no mapping to a name
                    // happens in this class.
                    proc.Architecture = InfoHelper.getWMIObject<UInt16>(mo, "Architecture", log).ToString();
                    proc.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    proc.L2CacheSize = InfoHelper.getWMIObject<UInt32>(mo, "L2CacheSize", log);
                    proc.L3CacheSize = InfoHelper.getWMIObject<UInt32>(mo, "L3CacheSize", log);
                    proc.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    proc.Name = InfoHelper.getWMIObject<string>(mo, "Name", log);
                    proc.NumberOfCores = InfoHelper.getWMIObject<UInt32>(mo, "NumberOfCores", log);
                    proc.NumberOfLogicalProcessors = InfoHelper.getWMIObject<UInt32>(mo, "NumberOfLogicalProcessors", log);
                    proc.MaxClockSpeed = InfoHelper.getWMIObject<UInt32>(mo, "MaxClockSpeed", log);
                    result.Add(proc);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_Processor - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Each instance overwrites the same SoundCard. With several sound devices the returned
        /// object holds the last one enumerated; with none it keeps its defaults.
        /// </summary>
        public SoundCard getSoundDevice()
        {
            SoundCard soundCard = new SoundCard();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_SoundDevice");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    soundCard.Name = InfoHelper.getWMIObject<string>(mo, "Name", log);
                    soundCard.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    soundCard.Status = InfoHelper.getWMIObject<string>(mo, "Status", log);
                }
            }
            catch (ManagementException mex)
            {
                // The partly filled sound card is returned after logging, the same way as in the
                // other single-object methods.
                log.Info("Win32_SoundDevice - " + mex.ErrorInformation);
                return soundCard;
            }

            return soundCard;
        }


        /// <summary>
        /// The single Bios object is overwritten on each pass, leaving the values of the last
        /// enumerated instance.
        /// </summary>
        public Bios getBios()
        {
            Bios bios = new Bios();
            
            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_BIOS");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    bios.CurrentLanguage = InfoHelper.getWMIObject<string>(mo, "CurrentLanguage", log);
                    bios.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    // ReleaseDate is copied as the raw WMI string, without any date parsing.
                    bios.ReleaseDate = InfoHelper.getWMIObject<string>(mo, "ReleaseDate", log);
                    // The model field is filled from the WMI property SMBIOSBIOSVersion, whose
                    // name differs from the field's name.
                    bios.SMBIOSVersion = InfoHelper.getWMIObject<string>(mo, "SMBIOSBIOSVersion", log);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_BIOS - " + mex.ErrorInformation);
                return bios;
            }

            return bios;
        }


        /// <summary>
        /// Fills one Motherboard from Win32_BaseBoard. If several instances exist, later ones
        /// overwrite earlier ones field by field.
        /// </summary>
        public Motherboard getMainboard()
        {
            Motherboard mboard = new Motherboard();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_BaseBoard");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    mboard.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    mboard.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    mboard.Model = InfoHelper.getWMIObject<string>(mo, "Model", log);
                    mboard.Serialnumber = InfoHelper.getWMIObject<string>(mo, "Serialnumber", log);
                    mboard.Version = InfoHelper.getWMIObject<string>(mo, "Version", log);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_BaseBoard - " + mex.ErrorInformation);
                return mboard;
            }

            return mboard;
        }


        /// <summary>
        /// Lists every printer WMI reports, with one new Printer per instance.
        /// </summary>
        public List<Printer> getPrinter()
        {
            List<Printer> result = new List<Printer>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_Printer");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    Printer printer = new Printer();
                    printer.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    // Default and Network are read with the bool type argument, so they land
                    // directly in IsDefault and IsNetwork with no text conversion.
                    printer.IsDefault = InfoHelper.getWMIObject<bool>(mo, "Default", log);
                    printer.IsNetwork = InfoHelper.getWMIObject<bool>(mo, "Network", log);
                    printer.DriverName = InfoHelper.getWMIObject<string>(mo, "DriverName", log);
                    printer.PortName = InfoHelper.getWMIObject<string>(mo, "PortName", log);
                    result.Add(printer);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_Printer" + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One Monitor per Win32_DesktopMonitor instance. The pixel counts come from the
        /// logical-inch properties and are stored unchanged.
        /// </summary>
        public List<Monitor> getMonitor()
        {
            List<Monitor> result = new List<Monitor>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_DesktopMonitor");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    Monitor monitor = new Monitor();
                    monitor.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    monitor.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    monitor.PixelsPerXInch = InfoHelper.getWMIObject<UInt32>(mo, "PixelsPerXLogicalInch", log);
                    monitor.PixelsPerYInch = InfoHelper.getWMIObject<UInt32>(mo, "PixelsPerYLogicalInch", log);
                    result.Add(monitor);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_DesktopMonitor - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One GraphicController per Win32_VideoController instance. Resolution, colour count and
        /// refresh rate describe the mode that is current when the query runs.
        /// </summary>
        public List<GraphicController> getVideoController()
        {
            List<GraphicController> result = new List<GraphicController>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_VideoController");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    GraphicController controller = new GraphicController();
                    controller.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    // VideoArchitecture, and VideoMemoryType further down, are kept as the decimal
                    // text of their UInt16 codes.
                    controller.Architecture = InfoHelper.getWMIObject<UInt16>(mo, "VideoArchitecture", log).ToString();
                    controller.BitsPerPixel = InfoHelper.getWMIObject<UInt32>(mo, "CurrentBitsPerPixel", log);
                    controller.CurrentHorizontalResolution = InfoHelper.getWMIObject<UInt32>(mo, "CurrentHorizontalResolution", log);
                    controller.CurrentVerticalResolution = InfoHelper.getWMIObject<UInt32>(mo, "CurrentVerticalResolution", log);
                    controller.CurrentNumberOfColors = InfoHelper.getWMIObject<UInt64>(mo, "CurrentNumberOfColors", log);
                    controller.CurrentRefreshRate = InfoHelper.getWMIObject<UInt32>(mo, "CurrentRefreshRate", log);
                    controller.DriverVersion = InfoHelper.getWMIObject<string>(mo, "DriverVersion", log);
                    controller.RAM = InfoHelper.getWMIObject<UInt32>(mo, "AdapterRAM", log);
                    controller.Type = InfoHelper.getWMIObject<UInt16>(mo, "VideoMemoryType", log).ToString();
                    controller.InstalledDisplayDrivers = InfoHelper.getWMIObject<string>(mo, "InstalledDisplayDrivers", log);
                    controller.VideoModeDescription = InfoHelper.getWMIObject<string>(mo, "VideoModeDescription", log);
                    result.Add(controller);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_VideoController - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Reads Win32_OperatingSystem and then Win32_TimeZone inside one try block. A
        /// ManagementException on the first class therefore also skips the time zone, and any
        /// failure is logged under the operating system's class name.
        /// </summary>
        public OpSystem getOperatingSystem()
        {
            OpSystem os = new OpSystem();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    os.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    os.Version = InfoHelper.getWMIObject<string>(mo, "Version", log);
                    os.BuildNumber = InfoHelper.getWMIObject<string>(mo, "BuildNumber", log);
                    os.Architecture = InfoHelper.getWMIObject<string>(mo, "OSArchitecture", log);
                    os.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    os.WindowsDirectory = InfoHelper.getWMIObject<string>(mo, "WindowsDirectory", log);
                    os.SystemDirectory = InfoHelper.getWMIObject<string>(mo, "SystemDirectory", log);
                    os.FreeMemory = InfoHelper.getWMIObject<UInt64>(mo, "FreePhysicalMemory", log);
                    os.FreeSpaceInPagingFiles = InfoHelper.getWMIObject<UInt64>(mo, "FreeSpaceInPagingFiles", log);
                    os.FreeVirtualMemory = InfoHelper.getWMIObject<UInt64>(mo, "FreeVirtualMemory", log);
                    // CurrentUser is taken from the RegisteredUser property. getSystemInformation
                    // reads the separate Username property from Win32_ComputerSystem.
                    os.CurrentUser = InfoHelper.getWMIObject<string>(mo, "RegisteredUser", log);
                    os.TotalVisibleMemorySize = InfoHelper.getWMIObject<UInt64>(mo, "TotalVisibleMemorySize", log);
                    // Locale arrives as hexadecimal text. Convert.ToInt32 with base 16 turns a
                    // string such as "0409" into 1033, which CultureInfo takes as a culture
                    // identifier, and false disables user overrides; only DisplayName is kept.
                    // Exceptions from this parse or from CultureInfo are not ManagementException,
                    // so the catch below does not handle them.
                    os.Locale = new CultureInfo(Convert.ToInt32(InfoHelper.getWMIObject<string>(mo, "Locale", log), 16), false).DisplayName;
                }

                // The same variable is reused for the second WMI class. The operating system
                // fields above are already filled by the time the time zone is read.
                managementClass = new ManagementClass("Win32_TimeZone");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    // Only DaylightName is read. If several time zone instances are returned, the
                    // last one wins.
                    os.TimeZone = InfoHelper.getWMIObject<string>(mo, "DaylightName", log);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_OperatingSystem - " + mex.ErrorInformation);
                return os;
            }

            return os;
        }


        /// <summary>
        /// One DiskDrive per Win32_DiskDrive instance, each enriched with SMART attributes after
        /// its WMI properties are in place.
        /// </summary>
        public List<DiskDrive> getDiskDrives()
        {
            List<DiskDrive> result = new List<DiskDrive>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_DiskDrive");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    DiskDrive drive = new DiskDrive();
                    drive.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    drive.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    drive.InterfaceType = InfoHelper.getWMIObject<string>(mo, "InterfaceType", log);
                    drive.Firmware = InfoHelper.getWMIObject<string>(mo, "FirmwareRevision", log);
                    drive.Description = InfoHelper.getWMIObject<string>(mo, "Description", log);
                    drive.Partitions = InfoHelper.getWMIObject<UInt32>(mo, "Partitions", log);
                    drive.TotalHeads = InfoHelper.getWMIObject<UInt32>(mo, "TotalHeads", log);
                    drive.TotalCylinders = InfoHelper.getWMIObject<UInt64>(mo, "TotalCylinders", log);
                    drive.TotalSectors = InfoHelper.getWMIObject<UInt64>(mo, "TotalSectors", log);
                    drive.TotalTracks = InfoHelper.getWMIObject<UInt64>(mo, "TotalTracks", log);
                    drive.BytesPerSector = InfoHelper.getWMIObject<UInt32>(mo, "BytesPerSector", log);
                    drive.SectorsPerTrack = InfoHelper.getWMIObject<UInt32>(mo, "SectorsPerTrack", log);
                    drive.TracksPerCylinder = InfoHelper.getWMIObject<UInt32>(mo, "TracksPerCylinder", log);
                    drive.Size = InfoHelper.getWMIObject<UInt64>(mo, "Size", log);
                    drive.PNPDeviceID = InfoHelper.getWMIObject<string>(mo, "PNPDeviceID", log);
                    drive.DeviceId = InfoHelper.getWMIObject<string>(mo, "DeviceID", log);
                    // SmartDataHelper.getSmartData receives the drive object and the log. It is
                    // called after every other field, including PNPDeviceID and DeviceId, has been
                    // set. If it throws a ManagementException, the current drive is never added
                    // and the remaining drives are not read.
                    drive.SmartAttributes = SmartDataHelper.getSmartData(drive, log);
                    result.Add(drive);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_DiskDrive - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One DiskPartition per Win32_DiskPartition instance. Partitions from all disks are
        /// returned together in one flat list.
        /// </summary>
        public List<DiskPartition> getPartitions()
        {
            List<DiskPartition> result = new List<DiskPartition>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_DiskPartition");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    DiskPartition partition = new DiskPartition();
                    partition.Name = InfoHelper.getWMIObject<string>(mo, "Name", log);
                    partition.Size = InfoHelper.getWMIObject<UInt64>(mo, "Size", log);
                    partition.DeviceId = InfoHelper.getWMIObject<string>(mo, "DeviceID", log);
                    partition.StartingOffset = InfoHelper.getWMIObject<UInt64>(mo, "StartingOffset", log);
                    result.Add(partition);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_DiskPartition - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One LogicalDisk per Win32_LogicalDisk instance. Size and FreeSpace reflect the moment of
        /// the query.
        /// </summary>
        public List<LogicalDisk> getLogicalDisks()
        {
            List<LogicalDisk> result = new List<LogicalDisk>();
            
            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_LogicalDisk");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    LogicalDisk disk = new LogicalDisk();
                    disk.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    disk.Size = InfoHelper.getWMIObject<UInt64>(mo, "Size", log);
                    // DriveType is read as UInt32 and stored as its decimal text, for example "3"
                    // for a code of 3.
                    disk.DriveType = InfoHelper.getWMIObject<UInt32>(mo, "DriveType", log).ToString();
                    disk.VolumeName = InfoHelper.getWMIObject<string>(mo, "VolumeName", log);
                    disk.FreeSpace = InfoHelper.getWMIObject<UInt64>(mo, "FreeSpace", log);
                    disk.FileSystem = InfoHelper.getWMIObject<string>(mo, "FileSystem", log);
                    disk.DeviceId = InfoHelper.getWMIObject<string>(mo, "DeviceID", log);
                    result.Add(disk);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_LogicalDisk - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Fills one ComputerSystem. With several instances, the last one enumerated supplies the
        /// values.
        /// </summary>
        public ComputerSystem getSystemInformation()
        {
            ComputerSystem comp = new ComputerSystem();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    comp.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    comp.Model = InfoHelper.getWMIObject<string>(mo, "Model", log);
                    comp.Name = InfoHelper.getWMIObject<string>(mo, "Name", log);
                    comp.SystemType = InfoHelper.getWMIObject<string>(mo, "SystemType", log);
                    comp.Username = InfoHelper.getWMIObject<string>(mo, "Username", log);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_ComputerSystem - " + mex.ErrorInformation);
                return comp;
            }

            return comp;
        }

        
        /// <summary>
        /// Only Caption and Description are collected, with one Keyboard per WMI instance.
        /// </summary>
        public List<Keyboard> getKeyboard()
        {
            List<Keyboard> result = new List<Keyboard>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_Keyboard");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    Keyboard key = new Keyboard();
                    key.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    key.Description = InfoHelper.getWMIObject<string>(mo, "Description", log);
                    result.Add(key);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_Keyboard - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One PointingDevice per instance. DeviceInterface and PointingType are stored as the
        /// decimal text of their UInt16 codes.
        /// </summary>
        public List<PointingDevice> getPointingDevice()
        {
            List<PointingDevice> result = new List<PointingDevice>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_PointingDevice");

                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    PointingDevice point = new PointingDevice();
                    point.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    point.DeviceInterface = InfoHelper.getWMIObject<UInt16>(mo, "DeviceInterface", log).ToString();
                    point.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    point.PointingType = InfoHelper.getWMIObject<UInt16>(mo, "PointingType", log).ToString();
                    result.Add(point);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_PointingDevice - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One Codec per Win32_CodecFile instance. Several model fields take WMI properties with
        /// different names: FilePath from Path, FileExtension from Extension, LastUpdate from
        /// LastModified, Size from FileSize and CodecGroup from Group.
        /// </summary>
        public List<Codec> getCodecs()
        {
            List<Codec> result = new List<Codec>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_CodecFile");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    Codec codec = new Codec();
                    codec.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    codec.Description = InfoHelper.getWMIObject<string>(mo, "Description", log);
                    codec.FilePath = InfoHelper.getWMIObject<string>(mo, "Path", log);
                    codec.FileName = InfoHelper.getWMIObject<string>(mo, "FileName", log);
                    codec.FileExtension = InfoHelper.getWMIObject<string>(mo, "Extension", log);
                    // InstallDate and LastModified are copied as raw WMI strings, with no date
                    // conversion.
                    codec.InstallDate = InfoHelper.getWMIObject<string>(mo, "InstallDate", log);
                    codec.LastUpdate = InfoHelper.getWMIObject<string>(mo, "LastModified", log);
                    codec.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    codec.Size = InfoHelper.getWMIObject<UInt64>(mo, "FileSize", log);
                    codec.Version = InfoHelper.getWMIObject<string>(mo, "Version", log);
                    codec.CodecGroup = InfoHelper.getWMIObject<string>(mo, "Group", log);
                    result.Add(codec);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_CodecFile - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// One CDROM per Win32_CDROMDrive instance. MediaLoaded is read as a bool; MediaType and
        /// VolumeName are copied as strings.
        /// </summary>
        public List<CDROM> getCDROM()
        {
            List<CDROM> result = new List<CDROM>();

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_CDROMDrive");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    CDROM cdromdrive = new CDROM();
                    cdromdrive.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                    cdromdrive.Drive = InfoHelper.getWMIObject<string>(mo, "Drive", log);
                    cdromdrive.IsMediaLoaded = InfoHelper.getWMIObject<bool>(mo, "MediaLoaded", log);
                    cdromdrive.Manufacturer = InfoHelper.getWMIObject<string>(mo, "Manufacturer", log);
                    cdromdrive.MediaType = InfoHelper.getWMIObject<string>(mo, "MediaType", log);
                    cdromdrive.VolumeName = InfoHelper.getWMIObject<string>(mo, "VolumeName", log);
                    result.Add(cdromdrive);
                }
            }
            catch (ManagementException mex)
            {
                log.Info("Win32_CDROMDrive - " + mex.ErrorInformation);
                return result;
            }

            return result;
        }


        /// <summary>
        /// Reads page file usage and page file settings while automatic page file management is
        /// switched off. If it was on when the call began, it is switched back on afterwards.
        /// </summary>
        public VirtualMemory getVirtualMemory()
        {
            VirtualMemory vMemory = new VirtualMemory();
            // Records whether this call changed the setting, so the restore step below runs only
            // when this method itself turned automatic management off. If the setting was already
            // off, nothing is ever written.
            bool turnBackOn = false;

            try
            {
                ManagementClass managementClass = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    // The value is also kept in the returned object, so the caller sees the state
                    // as it was before this method changed it.
                    vMemory.AutomaticManagedPagefile = InfoHelper.getWMIObject<bool>(mo, "AutomaticManagedPagefile", log);
                    
                    if (vMemory.AutomaticManagedPagefile)
                    {
                        turnBackOn = true;
                        // Refreshes the object from WMI before the change, so the following Put
                        // writes current values together with the changed flag.
                        mo.Get();
                        mo["AutomaticManagedPagefile"] = false;
                        // Put without an observer is the synchronous overload: it waits for the
                        // write to finish before the page file classes are read.
                        mo.Put();
                    }
                }

                // The usage loop writes into the same fields on every pass. With several page
                // files, only the last one's usage, allocated size and caption remain.
                managementClass = new ManagementClass("Win32_PageFileUsage");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    vMemory.CurrentUsage = InfoHelper.getWMIObject<UInt32>(mo, "CurrentUsage", log);
                    vMemory.AllocatedBaseSize = InfoHelper.getWMIObject<UInt32>(mo, "AllocatedBaseSize", log);
                    vMemory.Caption = InfoHelper.getWMIObject<string>(mo, "Caption", log);
                }

                // InitialSize and MaximumSize come from Win32_PageFileSetting, read after the flag
                // change above. With no setting instances they keep their defaults.
                managementClass = new ManagementClass("Win32_PageFileSetting");
                foreach (ManagementObject mo in managementClass.GetInstances())
                {
                    vMemory.InitialSize = InfoHelper.getWMIObject<UInt32>(mo, "InitialSize", log);
                    vMemory.MaximumSize = InfoHelper.getWMIObject<UInt32>(mo, "MaximumSize", log);
                }

            }
            catch (ManagementException mex)
            {
                // Unlike the other methods, this catch falls through instead of returning, which
                // is what lets control reach the restore block.
                log.Info("virtual memory - " + mex.ErrorInformation);
            }

            // Restores the setting with the same refresh and put sequence used to turn it off.
            // It runs after both page file classes have been read, or after a read has failed.
            if (turnBackOn)
            {
                try
                {
                    // A fresh ManagementClass is opened because the earlier variable now refers to
                    // Win32_PageFileSetting. Every Win32_ComputerSystem instance gets the flag set
                    // back to true.
                    foreach (ManagementObject mo in new ManagementClass("Win32_ComputerSystem").GetInstances())
                    {
                        mo.Get();
                        mo["AutomaticManagedPagefile"] = true;
                        mo.Put();
                    }
                }
                catch (ManagementException rex)
                {
                    // A failed restore is only logged. The method still returns the values it
                    // read, and the setting can stay switched off.
                    log.Info("virtual memory - " + rex.ErrorInformation);
                }
            }

            // Holds whatever was read before any failure; fields that were never reached keep
            // their defaults.
            return vMemory;
        }
    }
}
