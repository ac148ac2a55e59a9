/*
 * Contract for a source of software and system details; BIOS, operating system, system and virtual
 * memory data come back as single objects, and codecs, partitions and logical disks as lists.
 */
using TelriTec.Models.Software;
using System.Collections.Generic;

namespace TelriTec.Models.Interfaces
{
    /// <summary>
    /// Defines methods for software information
    /// </summary>
    public interface ISoftwareInformation
    {
        Bios getBios();

        OpSystem getOperatingSystem();

        ComputerSystem getSystemInformation();

        List<Codec> getCodecs();

        List<DiskPartition> getPartitions();

        List<LogicalDisk> getLogicalDisks();

        VirtualMemory getVirtualMemory();
    }
}
