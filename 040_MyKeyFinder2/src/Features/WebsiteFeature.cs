/*
 * Website feature choices as flags; WlanHddScanOff (3) combines WlanScanOff and HddScanOff.
 */
using System;
namespace MyKeyFinder2.Features
{
    [Flags]
    public enum WebsiteFeature
    {
        WlanScanOff = 1,
        HddScanOff = 2,
        WlanHddScanOff = 3,
        Disabled = 4
    }
}
