/*
 * Records a version restriction in a file in local app data and later reports whether it still
 * applies to the running version. Saving stamps the current version and marks the restriction as
 * expired. Reading recomputes the flag by comparing the stored version with the current one.
 * Removing deletes the file.
 */
using AbCommons.Helper;
using AbDefault;
using System;
using FileFusion.Model;

namespace FileFusion.Helper
{
    public class VersionRestrictionHelper
    {
        private const string filename = "\\vr.ff";
        private string folderPath;

        public VersionRestrictionHelper()
        {
            folderPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation);
        }

        /// <summary>
        /// Stores the given analytics together with the current version number.
        /// </summary>
        public void SaveVesionRestriction(FusionLogic.Models.Analytics analytics)
        {
            SerializationHelper.JsonSerializeToFile(new VersionRestriction
            {
                IsExpired = true,
                Analytics = analytics,
                RestrictedVersion = Properties.Settings.Default.Version
            }, folderPath + filename);
        }

        /// <summary>
        /// Returns null when no file exists. Otherwise the stored IsExpired value is replaced by a
        /// fresh comparison.
        /// </summary>
        public VersionRestriction getVersionRestriction()
        {
            if (System.IO.File.Exists(folderPath + filename))
            {
                return CheckExpiration(SerializationHelper.JsonDeserializeFromFile<VersionRestriction>(folderPath + filename));
            }
            else
            {
                return null;
            }
            
        }

        public void RemoveVersionRestriction()
        {
            if (System.IO.File.Exists(folderPath + filename))
            {
                System.IO.File.Delete(folderPath + filename);
            }
        }

        /// <summary>
        /// Expired only while the current version is not newer than the restricted one. For
        /// example, restricted 3 with current 4 gives false, and restricted 3 with current 3 gives
        /// true.
        /// </summary>
        private VersionRestriction CheckExpiration(VersionRestriction restriction)
        {
            if (restriction == null)
            {
                return null;
            }

            if (Properties.Settings.Default.Version > restriction.RestrictedVersion)
            {
                restriction.IsExpired = false;
            }
            else
            {
                restriction.IsExpired = true;
            }
            return restriction;
        }
    }
}
