using System.Windows;
using AbCommons.Models;
using AbDefault;
using GreetingCardMaker.View.Windows;

namespace GreetingCardMaker
{
    /// <summary>
    /// Starts the card designer: its settings (Settings.json, once taken over from the older Settings.xml), the
    /// texts, then the start screen. Each start is counted; the start screen shows its help popup on the first.
    /// </summary>
    public partial class App : AbstractApplication
    {
        protected override AppInformation CreateAppInformation()
        {
            return new AppInformation { AppName = "HappyCard", Title = "HappyCard", CompanyName = "Obrotia", Version = 1.0 };
        }

        protected override ISettings InitializeSettings(AppInformation appInformation)
        {
            return Model.Settings.Instance;
        }

        protected override void AppInitialization()
        {
            Model.Settings.Instance.StartupsCount++;
            Model.Settings.Instance.Save();
        }

        protected override Window CreateMainWindow()
        {
            return new MainWindow();
        }
    }
}
