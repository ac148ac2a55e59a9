using System.Collections.Generic;
using AntiBrowserSpyLibrary.Setting;

namespace AntiBrowserSpyLibrary.Entities
{
    /// <summary>
    /// One profile of a browser (its folder) and the settings read from it.
    /// </summary>
    public class BrowserProfile
    {
        public BrowserProfile(string name, string path, List<BrowserSetting> settings)
        {
            Name = name;
            Path = path;
            Settings = settings;
        }

        public string Name { get; }

        public string Path { get; }

        public List<BrowserSetting> Settings { get; }
    }
}
