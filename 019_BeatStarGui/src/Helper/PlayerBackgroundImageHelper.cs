using System;

namespace BeatStar.Gui.Helper
{
    /// <summary>
    /// The player's background for the time of day: morning 5-11, day 11-17, evening 17-21, else night.
    /// </summary>
    public static class PlayerBackgroundImageHelper
    {
        public static string GetTimeBasedBackgroundImageUri()
        {
            var hour = DateTime.Now.Hour;
            var name = hour >= 5 && hour < 11 ? "morning" : hour >= 11 && hour < 17 ? "day" : hour >= 17 && hour < 21 ? "evening" : "night";
            return $"pack://application:,,,/BeatStar.Gui;component/Resources/Images/Backgrounds/{name}.png";
        }
    }
}
