/*
 * Contract for a source of periphery details; every method returns a list of the matching device
 * models.
 */
using TelriTec.Models.Periphery;
using System.Collections.Generic;

namespace TelriTec.Models.Interfaces
{
    /// <summary>
    /// Defines methods for periphery information
    /// </summary>
    public interface IPeripheryInformation
    {
        List<Printer> getPrinter();

        List<Monitor> getMonitor();

        List<Keyboard> getKeyboard();

        List<PointingDevice> getPointingDevice();
    }
}
