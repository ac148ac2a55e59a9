/*
 * Exposes user-scoped application settings as typed properties over the ApplicationSettingsBase
 * store, shared through one synchronized instance. Each property reads and writes the store
 * through the string indexer, using its own name as the key, and casts the stored object to the
 * declared type. Values start from the default text in each attribute. An assignment changes only
 * the in-memory value, and keeping it per user takes a call to Save on the base class. Several
 * build and flag values are kept as strings rather than numbers or booleans, so readers must parse
 * them.
 */
namespace FileFusion.Properties
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        
        /// <summary>
        /// Synchronized wraps the store so that concurrent reads and writes through Default are
        /// serialized, and this single instance is created once, before Default is first read.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// The public constructor still allows separate instances, which keep their own in-memory
        /// values and lack the synchronized wrapper.
        /// </summary>
        public Settings()
        {
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
        {
        }

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Every caller reading Default gets the same instance, so a value set in one place is seen
        /// everywhere.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// The key string in the getter and setter must match the property name, because the base
        /// class looks settings up by that name.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FileFusion")]
        public string AppName
        {
            get
            {
                return ((string)(this["AppName"]));
            }
            set
            {
                // Assigning raises the base class's change events and, unless a handler cancels
                // it, updates memory only until Save is called.
                this["AppName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FileFusion")]
        public string Title
        {
            get
            {
                return ((string)(this["Title"]));
            }
            set
            {
                this["Title"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Obrotia")]
        public string CompanyName
        {
            get
            {
                return ((string)(this["CompanyName"]));
            }
            set
            {
                this["CompanyName"] = value;
            }
        }
        
        /// <summary>
        /// Stored as an int, and the attribute text is converted to that type when no user value
        /// exists.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2018")]
        public int Year
        {
            get
            {
                return ((int)(this["Year"]));
            }
            set
            {
                this["Year"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProVersionAppender
        {
            get
            {
                return ((string)(this["ProVersionAppender"]));
            }
            set
            {
                this["ProVersionAppender"] = value;
            }
        }
        
        /// <summary>
        /// Kept as a string, so any numeric use requires parsing first.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("54")]
        public string JenkinsBuildNumber
        {
            get
            {
                return ((string)(this["JenkinsBuildNumber"]));
            }
            set
            {
                this["JenkinsBuildNumber"] = value;
            }
        }
        
        /// <summary>
        /// Same string handling as the build number above, but the two are separate keys in the
        /// store.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("54")]
        public string JenkinsBuildID
        {
            get
            {
                return ((string)(this["JenkinsBuildID"]));
            }
            set
            {
                this["JenkinsBuildID"] = value;
            }
        }
        
        /// <summary>
        /// Typed as an int, so the getter's cast expects a boxed int from the store.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("97")]
        public int AppId
        {
            get
            {
                return ((int)(this["AppId"]));
            }
            set
            {
                this["AppId"] = value;
            }
        }
        
        /// <summary>
        /// Despite its name this is a string, so a check must compare it with text such as "False"
        /// or parse it, because casting the stored object to bool would throw.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public string IsJenkinsBuild
        {
            get
            {
                return ((string)(this["IsJenkinsBuild"]));
            }
            set
            {
                this["IsJenkinsBuild"] = value;
            }
        }
        
        /// <summary>
        /// Read by VisitBuyLinkCommand each time that command runs and handed to the URL command.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://go.vendor.example/inappadbuyfull/97/trial-functionupgrade/FIF-W")]
        public string BuyLink
        {
            get
            {
                return ((string)(this["BuyLink"]));
            }
            set
            {
                this["BuyLink"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.vendor.example/cobireg/index.php?type=win&app=FileFusion&code=")]
        public string CBCodeURL
        {
            get
            {
                return ((string)(this["CBCodeURL"]));
            }
            set
            {
                this["CBCodeURL"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("FIF-W")]
        public string PromoTag
        {
            get
            {
                return ((string)(this["PromoTag"]));
            }
            set
            {
                this["PromoTag"] = value;
            }
        }
        
        /// <summary>
        /// Held as a string, so any parsing into a Guid is left to whoever reads it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8FFF2B94-7E68-4C49-8CF8-46C7AC3033B9")]
        public string SetupAppId
        {
            get
            {
                return ((string)(this["SetupAppId"]));
            }
            set
            {
                this["SetupAppId"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Affiliate
        {
            get
            {
                return ((string)(this["Affiliate"]));
            }
            set
            {
                this["Affiliate"] = value;
            }
        }
        
        /// <summary>
        /// A double, and the getter's cast throws if the stored object has any other type.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("14.9")]
        public double Price
        {
            get
            {
                return ((double)(this["Price"]));
            }
            set
            {
                this["Price"] = value;
            }
        }
        
        /// <summary>
        /// Held as a double, like RestrictedVersion in VersionRestriction, so a value such as 1.31
        /// is kept as its nearest binary value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.31")]
        public double Version
        {
            get
            {
                return ((double)(this["Version"]));
            }
            set
            {
                this["Version"] = value;
            }
        }
    }
}
