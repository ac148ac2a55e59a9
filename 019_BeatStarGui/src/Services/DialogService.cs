using BeatStar.Gui.Services.Interfaces;
using Ookii.Dialogs.Wpf;

namespace BeatStar.Gui.Services
{
    public class DialogService : IDialogService
    {
        public string ShowOpenFolderDialog()
        {
            var dialog = new VistaFolderBrowserDialog();
            return dialog.ShowDialog() == true ? dialog.SelectedPath : null;
        }
    }
}
