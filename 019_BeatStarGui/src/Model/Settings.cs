using System;
using System.IO;
using AbCommons.Models;
using Talteto.Radio.Commons.Models;

namespace BeatStar.Gui.Model
{
    /// <summary>
    /// The program's settings, kept as JSON in the file given to SetFilePath.
    /// </summary>
    public class Settings : BaseSettings
    {
        private string _filePath;

        /// <summary>Where the converted recordings go.</summary>
        public string LibraryPath { get; set; }

        /// <summary>Where recordings are written while they run, and the genres are kept.</summary>
        public string CachePath { get; set; }

        public bool ShowFavouriteOnStartup { get; set; }

        public StationCountry SelectedCountry { get; set; }

        public static Settings Load(string filePath) => Load<Settings>(filePath);

        /// <summary>
        /// The library in the user's music folder, the cache in the local application data, both under "BeatStar".
        /// </summary>
        public void SetDefaultValues()
        {
            LibraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "BeatStar");
            CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BeatStar", "Cache");
            ShowFavouriteOnStartup = false;
        }

        public void SetFilePath(string filePath)
        {
            _filePath = filePath;
        }

        public void Save()
        {
            Save(_filePath);
        }
    }
}
