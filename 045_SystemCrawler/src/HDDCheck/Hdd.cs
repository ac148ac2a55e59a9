using System.IO;

namespace SystemCrawler.HDDCheck
{
    /// <summary>
    /// A drive and what kind of disk it was found to be.
    /// </summary>
    public class Hdd
    {
        public DriveInfo di;

        public HddDeterminedType determinedType = HddDeterminedType.UNSURE;

        public enum HddDeterminedType
        {
            SSD = 0,
            NON_SSD = 1,
            PROBABLY_USB = 2,
            UNSURE = 3
        }
    }
}
