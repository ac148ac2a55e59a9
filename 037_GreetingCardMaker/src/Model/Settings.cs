/*
 * Application-wide settings kept as one lazily loaded shared instance. Instance tries Load on the
 * JSON settings path and falls back to a new default object. Load reads the JSON file, or else
 * reads a Settings.xml file in local app data and saves it to the JSON path.
 */
namespace GreetingCardMaker.Model
{
    using AbCommons.Helper;
    using AbCommons.Models;
    using AbDefault;
    using System.IO;
    using System.Runtime.Serialization;

    public class Settings : BaseSettings
    {
        static Settings _settings;

        public Settings() : base()
        {

        }

        [IgnoreDataMember]
        public static Settings Instance
        {
            get
            {
                if (_settings == null)
                {
                    _settings = Load(ApplicationPathHelper.GetApplicationJsonSettingsPath(AbstractApplication.AppInformation));

                    // Neither file exists, so defaults are used; they reach disk only when Save is
                    // called.
                    if (_settings == null)
                    {
                        _settings = new Settings();
                    }
                }
                return _settings;
            }
        }

        public static Settings Load(string filePath)
        {
            if (File.Exists(filePath))
                return SerializationHelper.JsonDeserializeFromFile<Settings>(filePath);


            string oldPath = Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(AbstractApplication.AppInformation), "Settings.xml");
            if (!File.Exists(oldPath))
                return null;

            _settings = SerializationHelper.XmlDeserializeFromFile<Settings>(oldPath);
            // Writing it back creates the JSON file, so the next Load takes the first branch.
            _settings?.Save();

            return _settings;

        }

        public int StartupsCount { get; set; }
        public bool IsWorkSpaceWindowMaximized { get; set; }
        public bool IsWorkSpaceWindowSizeChanged { get; set; }
        public double? WorkSpaceHeight { get; set; }
        public double? WorkSpaceWidth { get; set; }
        public double? WorkSpaceTop { get; set; }
        public double? WorkSpaceLeft { get; set; }


        public void Save()
        {
            // Checks the shared field, not this object, so Save writes nothing until Instance or
            // Load has assigned it.
            if (_settings != null)
            {
                base.Save(ApplicationPathHelper.GetApplicationJsonSettingsPath(AbstractApplication.AppInformation));


            }
        }
    }
}
