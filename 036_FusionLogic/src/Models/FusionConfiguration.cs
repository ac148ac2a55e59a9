/*
 * Holds the settings for one duplicate scan: where to scan, how files are compared and reverted,
 * and which files to include. All values are mutable properties set through the constructor, whose
 * optional parameters supply the defaults.
 */
using FusionLogic.File_Comparison;
using FusionLogic.Hardlink_Reversion.Models;

namespace FusionLogic.Models
{
    public class FusionConfiguration
    {
        #region FusionConfiguration-Constructors
        public FusionConfiguration(ScanLocation scanLocation, string[] sources, ReversionType reversionType = ReversionType.Fast,
            ComparisonAlgorithm comparisonAlgorithm = ComparisonAlgorithm.SHA1, bool setHardlinkSymbol = false, int minSizeThreshold = 4096, bool includeHiddenFiles = false, bool safeScan = true,
            bool mediaFilter = false)
        {
            this.ScanLocation = scanLocation;
            // The array reference is stored as given, so later changes to the caller's array show
            // here.
            this.Sources = sources;
            this.ComparisonAlgorithm = comparisonAlgorithm;
            this.ReversionType = reversionType;
            this.CreateHardlinkSymbol = setHardlinkSymbol;
            this.MinSizeThreshold = minSizeThreshold;
            this.IncludeHiddenFiles = includeHiddenFiles;
            // mediaFilter defaults to false, unlike safeScan, which defaults to true.
            this.MediaFilter = mediaFilter;
            this.SafeScan = safeScan;
        }
        #endregion

        #region FusionConfiguration-Properties
        public ReversionType ReversionType { get; set; }

        public ComparisonAlgorithm ComparisonAlgorithm { get; set; }

        public bool CreateHardlinkSymbol { get; set; }

        public int MinSizeThreshold { get; set; }

        public string[] Sources { get; set; }

        public ScanLocation ScanLocation { get; set; }

        public bool SafeScan { get; set; }

        public bool IncludeHiddenFiles { get; set; }
        #endregion

        #region Filter-Properties
        public bool MediaFilter { get; set; }


        #endregion
    }
}
