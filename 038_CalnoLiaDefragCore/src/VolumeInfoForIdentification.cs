/*
 * Holds a drive letter, total size and file system name; the parameterless constructor leaves them
 * null and zero.
 */
namespace CalnoLia.DefragCore
{
    public class VolumeInfoForIdentification
    {
        public string driveLetter;

        public string filesystem;


        public long totalSize;

        public VolumeInfoForIdentification(string driveLetter, long totalSize, string filesystem)
        {
            this.driveLetter = driveLetter;
            this.totalSize = totalSize;
            this.filesystem = filesystem;
        }

        public VolumeInfoForIdentification()
        {
            
        }
    }
}
