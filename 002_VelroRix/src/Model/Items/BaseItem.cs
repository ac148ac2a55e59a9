/*
 * Wraps a data hub Product for display, together with the installed Program, license and coupon
 * that belong to it. Localized values such as name, box shot and links pick a German or English
 * entry by language-code prefix through GetValue. Prices format the amount for the currency
 * selected in AgentBaseViewModel. Property changes raised by Coupon and Program are raised again
 * as this item's own, and a language change raises Name, BoxShotUrl and BuyLink. Setting a program
 * subscribes the item to UpdateManager's UpdateCheckNow event, and update checks run on a
 * background task, skipped for recent Lite and LitePlus installs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AbDefault;
using VelroRix.Helper;
using VelroRix.Model.DataHub;
using VelroRix.ViewModel.ViewModels;
using Product = VelroRix.Model.DataHub.Product;
namespace VelroRix.Model.Items
{
    public class BaseItem : INotifyPropertyChanged
    {
        /// <summary>
        /// All prices, names, links and versions are read from this product on every get.
        /// </summary>
        public readonly Product Base;

        private DataHub.License _license;

        private Coupon _coupon;
        public Coupon Coupon
        {
            get => _coupon;
            set
            {
                // Assigning the same reference does nothing. Otherwise the forwarding handler
                // moves from the old coupon to the new one, so the old coupon no longer raises
                // events on this item.
                if (_coupon != value)
                {
                    if (_coupon != null)
                        _coupon.PropertyChanged -= ForwardOnPropertyChanged;

                    _coupon = value;

                    if (_coupon != null)
                        _coupon.PropertyChanged += ForwardOnPropertyChanged;

                    OnPropertyChanged();
                }
            }
        }

        private Program _program;
        public Program Program
        {
            get => _program;
            // Private; only SetProgram assigns it, and SetProgram also manages the UpdateManager
            // subscription.
            private set
            {
                if (_program != value)
                {
                    if (_program != null)
                        _program.PropertyChanged -= ForwardOnPropertyChanged;

                    _program = value;

                    if (_program != null)
                        _program.PropertyChanged += ForwardOnPropertyChanged;

                    OnPropertyChanged();
                }
            }
        }

        public DataHub.License License
        {
            get => _license;
            set
            {
                // Unlike Coupon and Program, this raises a change even when the value is the same.
                _license = value;
                OnPropertyChanged();
            }
        }

        public int AppId => Base.ProductId;
        public string StandardPromoTag => Base.StandardPromoTag;
        /// <summary>
        /// Null when no program is set or the program has no install date.
        /// </summary>
        public DateTime? InstallDate => Program?.InstallDate;
        public string Price
        {
            get
            {
                // The currency code is compared exactly to "EUR" and "CHF"; any other value falls
                // through to USD. "N" gives two decimals with the current culture's separators, so
                // an EUR amount of 19.9 becomes "19.90 €" under an English culture.
                var culture = AgentBaseViewModel.Instance.CurrentCurrency;
                if(culture.Equals("EUR"))
                {
                    return Base.PriceInfo.EUR.ToString("N") + " €";
                }
                else if(culture.Equals("CHF"))
                {
                    return "CHF " + Base.PriceInfo.CHF.ToString("N");
                }
                return Base.PriceInfo.USD.ToString("N") + " $";
            }
        }

        public string DiscountPrice
        {
            get
            {
                // Same selection rules as Price, but the amounts come from
                // DiscountPriceInfo.PriceInfo.
                var culture = AgentBaseViewModel.Instance.CurrentCurrency;
                if (culture.Equals("EUR"))
                {
                    return Base.DiscountPriceInfo.PriceInfo.EUR.ToString("N") + " €";
                }
                else if (culture.Equals("CHF"))
                {
                    return "CHF " + Base.DiscountPriceInfo.PriceInfo.CHF.ToString("N");
                }
                return Base.DiscountPriceInfo.PriceInfo.USD.ToString("N") + " $";
            }
        }

        public string Name
        {
            get
            {
                // Takes the first entry whose LangCode starts with "de" or "en", so "de-CH"
                // matches. The value is null when the list is null or has no such entry.
                var german = Base.ProductNames?.FirstOrDefault(x => x.LangCode.StartsWith("de"))?.Name;
                var english = Base.ProductNames?.FirstOrDefault(x => x.LangCode.StartsWith("en"))?.Name;

                return GetValue(nameof(Name), german, english);
            }
        }

        public string BoxShotUrl
        {
            get
            {
                // Uses the first image size of the matching box shot and falls back to the
                // packaged Boxshot.png resource when GetValue returns null.
                var german = Base.BoxShots?.FirstOrDefault(x => x.LangCode.StartsWith("de"))?.ImageSizes[0].Url;
                var english = Base.BoxShots?.FirstOrDefault(x => x.LangCode.StartsWith("en"))?.ImageSizes[0].Url;

                return GetValue(nameof(BoxShotUrl), german, english) ?? "pack://application:,,,/VelroRix;component/Resources/Images/Boxshot.png";
            }
        }

        public string BuyLink
        {
            get
            {
                var german = Base.BuyLinks?.FirstOrDefault(x => x.LangCode.StartsWith("de"))?.Url;
                var english = Base.BuyLinks?.FirstOrDefault(x => x.LangCode.StartsWith("en"))?.Url;

                return GetValue(nameof(BoxShotUrl), german, english);
            }
        }

        public string DiscountBuyLink
        {
            get
            {
                // DiscountPriceInfo itself is read without a null check, so it must be set
                // whenever this property is read.
                var german = Base.DiscountPriceInfo.BuyLinks?.FirstOrDefault(x => x.LangCode.StartsWith("de"))?.Url;
                var english = Base.DiscountPriceInfo.BuyLinks?.FirstOrDefault(x => x.LangCode.StartsWith("en"))?.Url;

                return GetValue(nameof(DetailsLink), german, english);
            }
        }

        public string DetailsLink
        {
            get
            {
                var german = Base.ProductDetailLinks?.FirstOrDefault(x => x.LangCode.StartsWith("de"))?.Url;
                var english = Base.ProductDetailLinks?.FirstOrDefault(x => x.LangCode.StartsWith("en"))?.Url;

                return GetValue(nameof(DetailsLink), german, english);
            }
        }

        public ProgramVersion LatestProgramVersion
        {
            // The first entry of ProgramVersions; EnrichUpdateVersionInfo's fallback also treats
            // this entry as the latest info.
            get => Base.ProgramVersions[0];
        }

        public List<ProgramVersion> ProgramVersions
        {
            get => Base.ProgramVersions;
        }

        public BaseItem(Product @base)
        {
            Base = @base;

            if (AbstractApplication.Language != null)
            {
                // Only these three properties are raised again when the language changes;
                // DetailsLink and DiscountBuyLink are not.
                AbstractApplication.Language.LanguageChanged += delegate (AbLanguage.Model.LanguageMeta a)
                {
                    OnPropertyChanged("Name");
                    OnPropertyChanged("BoxShotUrl");
                    OnPropertyChanged("BuyLink");
                };
            }
        }

        public void SetProgram(Program program, bool performUpdateCheck = true, bool unitTest = false)
        {
            // Unsubscribing before the program is replaced keeps the item subscribed at most once.
            // With unitTest set, UpdateManager is never touched.
            if (Program != null && !unitTest)
                UpdateManager.Instance.UpdateCheckNow -= PerformUpdateCheck;

            Program = program;

            if (Program != null && !unitTest)
            {
                UpdateManager.Instance.UpdateCheckNow += PerformUpdateCheck;

                // An immediate check calls PerformUpdateCheck with its default id of -1.
                if (performUpdateCheck)
                    PerformUpdateCheck();
            }
        }

        public void EnrichUpdateVersionInfo(VersionInfo updateVersionInfo)
        {
            if (updateVersionInfo == null)
                return;

            // Blank version strings are skipped; the others are parsed with the invariant culture,
            // so "5.2" is read as 5.2 whatever the user's locale.
            var versions = ProgramVersions.Where(x =>
                !string.IsNullOrWhiteSpace(x.Version));

            foreach (var programVersion in versions)
            {
                // Matches within 0.0001, for example "5.2" against 5.2. The first match copies its
                // Major, parsed as a short, and its PublishDate, then stops.
                if (Math.Abs(double.Parse(programVersion.Version, CultureInfo.InvariantCulture) - updateVersionInfo.Version) < 0.0001)
                {
                    updateVersionInfo.Major = short.Parse(programVersion.Major);
                    updateVersionInfo.PublishDate = programVersion.PublishDate;
                    return;
                }
            }

            // Fallback in case the exact version was not found. Use latest info.
            updateVersionInfo.Major = short.Parse(ProgramVersions[0].Major);
            updateVersionInfo.PublishDate = ProgramVersions[0].PublishDate;
        }

        /// <summary>
        /// UpdateCheckNow passes its id here, and a direct call uses -1; the check itself runs on a
        /// thread-pool task and this method does not wait for it.
        /// </summary>
        private void PerformUpdateCheck(int id = -1)
        {
            // Do not do update-checks for Lite and Lite Plus if installed less than 28 days ago

            if (!InstallationMoreThan28DaysAgo(Program))
            {
                AbstractApplication.Log.Info("Skip update check for #" + AppId);
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    UpdateManager.Instance.CheckForUpdate(this, id);
                });
            }
        }

        /// <summary>
        /// Returns false only for a Lite or LitePlus install with a known date at most 28 whole
        /// days ago. Any other license, or an unknown date, gives true.
        /// </summary>
        public static bool InstallationMoreThan28DaysAgo(Program program)
        {
            if (program.InstalledVersionInfo.License == Items.License.Lite ||
                program.InstalledVersionInfo.License == Items.License.LitePlus)
            {
                if (program.InstallDate != null)
                {
                    var installationDate = (DateTime)program.InstallDate;

                    // Days truncates, so an install 28 days and 23 hours ago gives 28 and returns
                    // false, while 29 days gives true.
                    var daysAfterInstallation = (DateTime.Now - installationDate).Days;
                    if (daysAfterInstallation > 28)
                        return true;

                    return false;
                }
            }

            return true;
        }

        public static bool IsMelvaLioAndMoreThan180DaysAgo(Program program)
        {
            // Requires Lite or LitePlus and IsMelvaLio. Unlike the 28-day check, an unknown install
            // date returns false here, and more than 180 means at least 181 whole days.
            if ((program.InstalledVersionInfo.License == Items.License.Lite ||
                program.InstalledVersionInfo.License == Items.License.LitePlus) && program.IsMelvaLio)
            {
                if (program.InstallDate != null)
                {
                    var installationDate = (DateTime)program.InstallDate;

                    // An install 180 days and 20 hours ago counts as 180 days and returns false.
                    var daysAfterInstallation = (DateTime.Now - installationDate).Days;
                    if (daysAfterInstallation > 180)
                        return true;

                    return false;
                }
            }
            
            return false;
        }

        public override string ToString()
        {
            // For example, "Name (42)" for product id 42.
            return Name + " (" + AppId + ")";
        }

        /// <summary>
        /// When both values exist, the selected language decides. When only one exists, it is
        /// returned in any language; for example, with german "X", english null and English
        /// selected, "X" is returned. When neither exists, a warning naming the property and
        /// product id is logged and null is returned.
        /// </summary>
        private string GetValue(string property, string german, string english)
        {
            if (german != null && english != null)
                return AbstractApplication.Language.IsGermanSelected ? german : english;

            if (german != null)
                return german;

            if (english != null)
                return english;

            AbstractApplication.Log.Warn("Could not get " + property + " value for " + Base.ProductId);
            return null;
        }

        private void ForwardOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The inner property name is passed on unchanged, so a Coupon or Program property with
            // the same name as one here shows up as a change of this item's property.
            OnPropertyChanged(e.PropertyName);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
