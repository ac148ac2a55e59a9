using AbCommons.Models;
using VelroRix.Model.Items;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace VelroRix.Model
{
    /// <summary>
    /// Only members marked DataMember (Major, Version, License) are serialized. Every other
    /// property comes back at its default after a round trip.
    /// </summary>
    [DataContract]
    public class VersionInfo : INotifyPropertyChanged
    {

        #region Constructor

        public VersionInfo()
        {

        }

        public VersionInfo(double version, int major, string promoTag = null)
        {

            // No handler can be attached while the constructor runs, so writing the field directly
            // skips no notification.
            _version = version;
            Major = major;
            PromoTag = promoTag;
        }

        #endregion


        #region Public properties

        private int _major;
        /// <summary>
        /// The major of this version, indicates a new version
        /// </summary>
        [DataMember]
        public int Major
        {
            get =>
                _major;

            set
            {
                _major = value;
                InvokePropertyChanged(nameof(Major));
                // DisplayVersion has no field of its own and is built from Major and Version. Both
                // setters therefore raise its change as well.
                InvokePropertyChanged(nameof(DisplayVersion));
            }
        }

        private bool _ignored = false;
        /// <summary>
        /// Indicates that this version has been ignored by the user
        /// </summary>
        public bool Ignored
        {
            get =>
                _ignored;
            set
            {
                _ignored = value;
                InvokePropertyChanged(nameof(Ignored));
            }
        }


        private double _version;
        /// <summary>
        /// The actual version e.g. 5.19, these are the UpdaterNumber values
        /// Versions of the updater are simply numbers associated with the release date of the version
        /// But wheter the updater is upto date, the version and major need to be second guessed, 
        /// </summary>
        [DataMember]
        public double Version
        {
            get =>
                _version;
            set
            {
                _version = value;
                InvokePropertyChanged(nameof(Version));
                // Keeps bound labels on DisplayVersion in step when only the version number
                // changes.
                InvokePropertyChanged(nameof(DisplayVersion));
            }
        }


        private DateTime? _publishDate;
        /// <summary>
        /// The date this version of the updater was published, this date is embedded into the exe, by the build process
        /// </summary>
        public DateTime? PublishDate
        {
            get =>
                _publishDate;
            set
            {
                _publishDate = value;
                InvokePropertyChanged(nameof(PublishDate));
            }
        }


        private string _promoTag;
        /// <summary>
        /// Promotional information about this version of the updater, displayed next to the text "UPDATE IS AVAILABLE FOR"
        /// </summary>
        public string PromoTag
        {
            get =>
                _promoTag;
            set
            {
                _promoTag = value;
                InvokePropertyChanged(nameof(PromoTag));
            }
        }


        private string _buildNumber;
        /// <summary>
        /// The build of the updater that generated this version of it
        /// </summary>
        public string BuildNumber
        {
            get =>
                _buildNumber;
            set
            {
                _buildNumber = value;
                InvokePropertyChanged(nameof(BuildNumber));
            }
        }


        private VelroRix.Model.Items.License _license;

        [DataMember]
        public VelroRix.Model.Items.License License
        {
            get =>
                _license;
            set
            {
                _license = value;
                InvokePropertyChanged(nameof(License));
            }
        }

        private AbCommons.Models.Features _features;

        public AbCommons.Models.Features Features
        {
            get =>
                _features;
            set
            {
                _features = value;
                InvokePropertyChanged(nameof(Features));
            }
        }


        private string _downloadUrl;
        /// <summary>
        /// When the updater is manually checked this is the url where the user has to download the new version
        /// </summary>
        public string DownloadUrl
        {
            get =>
                _downloadUrl;
            set
            {
                _downloadUrl = value;
                InvokePropertyChanged(nameof(DownloadUrl));
            }
        }



        /// <summary>
        /// Returns the version in displayy format e.g. 6 (v6.10)
        /// </summary>
        public string DisplayVersion
        {
            // Recomputed on every read, so it is never stale. Change notification for it depends
            // on the Major and Version setters.
            get =>
                GetDisplayVersion(Major, Version);

        }

        #region Static methods

        /// <summary>
        /// Text that is null, empty or fails to parse becomes -1, which the numeric overload treats
        /// as absent. If both fail the result is an empty string.
        /// </summary>
        public static string GetDisplayVersion(string major, string version)
        {
            double v;

            // Invariant culture makes the period the decimal separator on every machine, so "5.19"
            // parses as 5.19 whatever the user's locale is.
            if (!Double.TryParse(
                version,
                NumberStyles.Number,
                CultureInfo.InvariantCulture,
                out v))
            {
                v = -1;
            }

            int m;

            // Parsed with the current culture and plain integer style, so leading and trailing
            // white space and a sign are accepted.
            if (!Int32.TryParse(
                major,
                out m))
            {
                m = -1;
            }


            return GetDisplayVersion(m, v);
        }

        /// <summary>
        /// Gets the display version of the major and version
        /// </summary>
        public static string GetDisplayVersion(int major, double version)
        {
            // With neither value known, returns nothing rather than a placeholder.
            if (major < 0 && version < 0)
                return "";

            // With only the major known, the label is just that number, e.g. major 6 with no
            // version gives "6".
            if (version < 0)
                return major.ToString();

            var result = "";

            // A major of zero or below falls back to the whole-number part of the version, e.g.
            // 5.19 gives 5.
            if (major > 0)
            {
                result += major;
            }
            else
            {
                result += Math.Truncate(version);
            }

            result += " (v";

            // N2 always prints two decimals with the invariant separator, e.g. 5.1 is written as
            // 5.10.
            result += $"{version.ToString("N2", CultureInfo.InvariantCulture)})";

            return result;
        }

        #endregion

        #endregion

        public override string ToString()
        {
            // Feature flags are appended only when Features is set, so a bare version prints as
            // the label and licence alone.
            var result = $"{DisplayVersion} {License}";
            if (Features != null)
            {
                result += $" ({Features.Advertisements},{Features.Expires},{Features.LiteRegistration},{Features.TipScreen})";
            }
            return result;
        }

        #region Public events

        /// <summary>
        /// Public event for the whole object
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the PropertyChanged event, use this to manually notify when a method, not a property, changes
        /// </summary>
        protected void InvokePropertyChanged(string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion



    }
}
