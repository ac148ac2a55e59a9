/*
 * Contract for a source of hardware details; single components come back as one object, and
 * repeatable ones, such as processors and disks, as lists.
 */
using TelriTec.Models.Hardware;
using System.Collections.Generic;

namespace TelriTec.Models.Interfaces
{
    /// <summary>
    /// Defines methods for hardware information
    /// </summary>
    public interface IHardwareInformation
    {
        Motherboard getMainboard();

        List<Processor> getProcessor();

        List<Memory> getMemory();

        SoundCard getSoundDevice();

        List<GraphicController> getVideoController();

        List<DiskDrive> getDiskDrives();

        Battery getBattery();

        List<CDROM> getCDROM();
    }
}
