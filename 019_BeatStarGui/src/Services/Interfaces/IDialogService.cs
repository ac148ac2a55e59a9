namespace BeatStar.Gui.Services.Interfaces
{
    public interface IDialogService
    {
        /// <summary>The folder the user chose, or null.</summary>
        string ShowOpenFolderDialog();
    }
}
