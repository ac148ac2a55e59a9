namespace BeatStar.Gui.Interfaces
{
    /// <summary>
    /// A view model that gets the texts of the selected language from its view.
    /// </summary>
    public interface IBeatStarViewModel
    {
        void SetLanguage(params string[] languageItems);
    }
}
