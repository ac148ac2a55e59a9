/*
 * Serves hardware, periphery and software details through one object by handing every call to one
 * of two helpers built in the constructor. Each parameterless getter goes to the InfoManager. The
 * two drive lookups that take a model object go to the DriveManager. Both helpers receive the same
 * log instance. Results come back exactly as the helper returns them, with no caching, filtering
 * or conversion in this class.
 */
using System;
using System.Collections.Generic;
using TelriTec.Models;
using TelriTec.Models.Interfaces;
using TelriTec.Models.Hardware;
using TelriTec.Models.Periphery;
using TelriTec.Models.Software;
using System.Management;
using System.Windows;
using AbLog.Interfaces;

namespace TelriTec
{
    public class AbInfoController : IHardwareInformation, IPeripheryInformation, ISoftwareInformation
    {
        /// <summary>
        /// Answers every parameterless query; it is set once in the constructor and never
        /// reassigned here.
        /// </summary>
        private InfoManager infoManager;
        /// <summary>
        /// Answers the two cross-lookups between physical drives and logical disks.
        /// </summary>
        private DriveManager driveManager;
        private IAbLog log;

        /// <summary>
        /// Builds both helpers with the caller's log; every getter depends on these fields, so
        /// construction is the only setup needed before use.
        /// </summary>
        public AbInfoController(IAbLog log)
        {
            this.log = log;
            infoManager = new InfoManager(log);
            driveManager = new DriveManager(log);
        }
        
        public Battery getBattery()
        {
            return infoManager.getBattery();
        }

        public Bios getBios()
        {
            return infoManager.getBios();
        }

        /// <summary>
        /// Returns the InfoManager's list object itself; the controller makes no copy, so the
        /// caller and the helper hold the same reference. The other list getters behave the same
        /// way.
        /// </summary>
        public List<CDROM> getCDROM()
        {
            return infoManager.getCDROM();
        }

        public List<Codec> getCodecs()
        {
            return infoManager.getCodecs();
        }

        public List<DiskDrive> getDiskDrives()
        {
            return infoManager.getDiskDrives();
        }

        public List<Keyboard> getKeyboard()
        {
            return infoManager.getKeyboard();
        }

        public List<LogicalDisk> getLogicalDisks()
        {
            return infoManager.getLogicalDisks();
        }

        public Motherboard getMainboard()
        {
            return infoManager.getMainboard();
        }

        public List<Memory> getMemory()
        {
            return infoManager.getMemory();
        }

        public List<Monitor> getMonitor()
        {
            return infoManager.getMonitor();
        }

        public OpSystem getOperatingSystem()
        {
            return infoManager.getOperatingSystem();
        }

        public List<DiskPartition> getPartitions()
        {
            return infoManager.getPartitions();
        }

        public List<PointingDevice> getPointingDevice()
        {
            return infoManager.getPointingDevice();
        }

        public List<Printer> getPrinter()
        {
            return infoManager.getPrinter();
        }

        public List<Processor> getProcessor()
        {
            return infoManager.getProcessor();
        }

        public SoundCard getSoundDevice()
        {
            return infoManager.getSoundDevice();
        }

        public ComputerSystem getSystemInformation()
        {
            return infoManager.getSystemInformation();
        }

        public List<GraphicController> getVideoController()
        {
            return infoManager.getVideoController();
        }

        public VirtualMemory getVirtualMemory()
        {
            return infoManager.getVirtualMemory();
        }

        /// <summary>
        /// With a drive argument this overload asks the DriveManager for the logical disks tied to
        /// that drive, instead of the full list returned by the parameterless version.
        /// </summary>
        public List<LogicalDisk> getLogicalDisks(DiskDrive drive)
        {
            return driveManager.getLogicalDisksFromDiskDrive(drive);
        }

        /// <summary>
        /// Goes the other way from the overload above: maps a logical disk back to a physical drive
        /// through the DriveManager.
        /// </summary>
        public DiskDrive getDiskDrive(LogicalDisk lDisk)
        {
            return driveManager.getHarddiskByLogicalDisk(lDisk);
        }
    }
}
