/*
 * Reads ATA SMART attribute data from WMI and attaches it to a DiskDrive model. The public
 * getSmartData queries two root\WMI classes, one with current attribute data and one with failure
 * thresholds. It walks both result sets side by side and decodes each pair of VendorSpecific byte
 * arrays with the private getSmartData, which steps through fixed-size records using FromBytes.
 * The decoded list is stored on the drive only when the WMI instance name contains the drive's PNP
 * device id.
 */
using TelriTec.Models.Hardware;
using TelriTec.Models.Hardware.SMART;
using AbLog.Interfaces;
using System;
using System.Collections.Generic;
using System.Management;

namespace TelriTec.Helper
{
    public class SmartDataHelper
    {
        /// <summary>
        /// Returns null for a null drive or when WMI raises ManagementException; otherwise it
        /// returns drive.SmartAttributes, which keeps its earlier value when no WMI instance
        /// matched the drive.
        /// </summary>
        public static List<SmartAttribute> getSmartData(DiskDrive drive, IAbLog log)
        {
            if (drive != null)
            {
                try
                {
                    ManagementObjectSearcher searcherSD = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM MSStorageDriver_ATAPISmartData");
                    ManagementObjectSearcher searcherSDTresholds = new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM MSStorageDriver_FailurePredictThresholds");
                    ManagementObjectCollection resultSD = searcherSD.Get();
                    ManagementObjectCollection resultSDTresholds = searcherSDTresholds.Get();
                    ManagementObjectCollection.ManagementObjectEnumerator dataSDTE = resultSD.GetEnumerator();
                    ManagementObjectCollection.ManagementObjectEnumerator dataSDTrE = resultSDTresholds.GetEnumerator();
                    List<SmartAttribute> dataList = null;
                    // Both enumerators advance together and the loop stops when either one is
                    // exhausted, so value data and threshold data are paired by position and the
                    // two queries must list disks in the same order.
                    while (dataSDTE.MoveNext() && dataSDTrE.MoveNext())
                    {
                        try
                        {
                            ManagementObject MO_SDData = (ManagementObject)dataSDTE.Current;
                            ManagementObject MO_SDTresholds = (ManagementObject)dataSDTrE.Current;

                            byte[] arrVendorSpecificSD = (byte[])MO_SDData.GetPropertyValue("VendorSpecific");
                            byte[] arrVendorSpecificSDT = (byte[])MO_SDTresholds.GetPropertyValue("VendorSpecific");

                            // Every instance is decoded, including instances that belong to other
                            // disks; the match test comes afterwards.
                            dataList = getSmartData(arrVendorSpecificSD, arrVendorSpecificSDT);
                            //set smart data to drive object
                            String instanzName = (String)MO_SDData["InstanceName"];
                            String devicePNPId = drive.PNPDeviceID;
                            // Lowercasing both strings makes the Contains test case-insensitive.
                            instanzName = instanzName.ToLower();
                            devicePNPId = devicePNPId.ToLower();
                            if (instanzName.Contains(devicePNPId))
                            {
                                // If several instances match, the last one processed wins.
                                drive.SmartAttributes = dataList;
                            }
                        }
                        catch (ManagementException me)
                        {
                            // A ManagementException inside the loop abandons the whole scan and
                            // returns null, even if an earlier instance was already assigned to
                            // the drive.
                            log.Error("SmartData could not be read: " + me.Message);
                            return null;
                        }
                        catch (Exception)
                        {
                            // Any other failure, such as a failed cast or a null InstanceName,
                            // skips only this instance.
                            continue;
                        }
                    }
                }
                catch (ManagementException me)
                {
                    log.Error("SmartData could not be read: " + me.Message);
                    return null;
                }
                return drive.SmartAttributes;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes read Vendorspecific and threshold-Vendorspecific arrays and finds smart attributes in it
        /// </summary>
        /// <param name="arrVendorSpecific">Vendor specific array</param>
        /// <param name="arrVendorSpecific1">Threshold VendorspecificArray</param>
        /// <returns>A List with all available smart attributes</returns>
        private static List<SmartAttribute> getSmartData(byte[] arrVendorSpecific, byte[] arrVendorSpecific1)
        {
            List<SmartAttribute> intendedOutput = new List<SmartAttribute>();

            // Records start after the first two bytes; each FromBytes call moves i forward by 12,
            // so records are read at 2, 14, 26 and so on until i reaches the end of either array.
            int i = 2;
            while (i < arrVendorSpecific.Length && i < arrVendorSpecific1.Length)
            {
                SmartAttribute sa = FromBytes(arrVendorSpecific, arrVendorSpecific1, ref i, 12);
                // i has already moved on when the result is null, so empty or truncated records
                // are dropped without stalling the loop.
                if (sa != null)
                {
                    intendedOutput.Add(sa);
                }
            }
            return intendedOutput;
        }

        /// <summary>
        /// Tries to read one attribute from given byte-arrays
        /// </summary>
        /// <param name="arrVendorSpecific">Vendorspecific array</param>
        /// <param name="arrVendorSpecific1">Threshold Vendorspecific array</param>
        /// <param name="offset">offset for byte-arrays</param>
        /// <returns>Smart-Attribut, if it was able to be read</returns>
        private static SmartAttribute FromBytes(byte[] arrVendorSpecific, byte[] arrVendorSpecific1, ref int offset, int count)
        {
            // Record layout relative to offset: byte 0 is the id, 1 the status, 3 the value, 4 the
            // worst value, and 5 and 6 the two raw bytes; byte 2 is not read.
            try
            {
                SmartAttribute sd = new SmartAttribute();

                // offset+6 must be a valid index in the value array and offset+5 in the threshold
                // array, otherwise no attribute is returned.
                if (offset + 6 >= arrVendorSpecific.Length)
                    return null;

                if (offset + 5 >= arrVendorSpecific1.Length)
                    return null;

                byte idValue = arrVendorSpecific[offset];
                // An id of 0 is treated as no attribute and gives null.
                if (idValue == 0)
                    return null;

                sd.Id = idValue;
                // Lowercase hex without padding: id 10 gives "a", and 255 gives "ff".
                sd.HexId = Convert.ToString(idValue, 16);
                sd.Status = arrVendorSpecific[offset + 1];
                sd.Value = arrVendorSpecific[offset + 3];
                sd.Worst = arrVendorSpecific[offset + 4];
                sd.RawValue1 = arrVendorSpecific[offset + 5];
                sd.RawValue2 = arrVendorSpecific[offset + 6];
                // Starts as the name of SmartAttributeType.Undefined and is replaced by the enum
                // member's name when the id is a defined value.
                sd.Name = Convert.ToString(TelriTec.Models.Hardware.SMART.SmartAttributeType.Undefined);

                if (Enum.IsDefined(typeof(TelriTec.Models.Hardware.SMART.SmartAttributeType), idValue))
                {
                    object o = Enum.ToObject(typeof(TelriTec.Models.Hardware.SMART.SmartAttributeType), idValue);
                    if (o != null)
                    {
                        sd.Name = Convert.ToString((TelriTec.Models.Hardware.SMART.SmartAttributeType)o);
                    }
                }

                // The threshold is taken only when the threshold record at the same offset carries
                // the same id; otherwise Threshold stays 0 and a message is written to the
                // console.
                if (idValue == arrVendorSpecific1[offset])
                {
                    sd.Threshold = arrVendorSpecific1[offset + 1];
                }
                else
                    Console.WriteLine("Wrong id");

                return sd;
            }
            finally
            {
                // Runs on every exit, including the null returns, so the caller's offset always
                // moves by count and its loop ends.
                offset = offset + count;
            }
        }
    }
}
