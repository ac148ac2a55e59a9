/*
 * Groups a version number, analytics data and an expiry flag.
 */
using FusionLogic.Models;

namespace FileFusion.Model {
    public class VersionRestriction {
        public double RestrictedVersion { get; set; }
        public Analytics Analytics { get; set; }
        public bool IsExpired { get; set; }
    }
}
