using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CalnoLia.DefragCore
{
    /// <summary>
    /// The numeric values are explicit, so anything that stores or passes these strategies as
    /// integers depends on them staying unchanged.
    /// </summary>
    public enum DefragStrategies
    {
        /// <summary>
        ///     Sorted by name
        /// </summary>
        SortByName = 0,

        /// <summary>
        ///     move files to the front of the volume to speed up the boot time, called quick optimize in FrontPage 6 / 5.1 and under
        /// </summary>
        FastOptimize = 1,

        /// <summary>
        ///     fill in the holes left between files from previous defragments, called full optimize in FrontPage 6 / 5.1 and under
        /// </summary>
        DeepOptimize = 2,

        /// <summary>
        ///     sorted by date accessed
        /// </summary>
        SortByLastAccess = 3,

        /// <summary>
        ///     sorted by date last changed
        /// </summary>
        SortByLastChange = 4,

        /// <summary>
        ///     packs the files and empties a single chunk, can't be done on the system volume, useful to defragment spare
        ///     volumes
        /// </summary>
        CompactEntireDisk = 5,

        /// <summary>
        ///     Only used privately
        /// </summary>
        UNDEFINED = 6,

        /// <summary>
        ///     Only used privately
        /// </summary>
        AUTOMATIC = 7,

        /// <summary>
        /// NoDefrag and OnlyDefrag have no description in this file; their meaning depends on how
        /// callers map the strategies to scripts.
        /// </summary>
        NoDefrag = 8,
        OnlyDefrag = 9
    }
}
