/*
 * Holds one shared instance of each application-level command in static readonly fields, so every
 * binding that references them gets the same command object. The fields are created once, when the
 * class is first used.
 */
using FileFusion.ViewModel.Commands;

namespace FileFusion.Helper
{
    public static class CommandHelper
    {
        public static readonly CloseApplicationCommand CloseApplication = new CloseApplicationCommand();
        public static readonly AbDefault.ViewModel.Commands.ShowApplicationCommand ShowApplication = new AbDefault.ViewModel.Commands.ShowApplicationCommand();
        public static readonly MinimizeApplicationCommand MinimzeApplication = new MinimizeApplicationCommand();
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();
        public static readonly OpenSettingsCommand OpenSettingsCommand = new OpenSettingsCommand();
        public static readonly OpenTutorialCommand OpenTutorialCommand = new OpenTutorialCommand();
        public static readonly VisitBuyLinkCommand VisitBuyLinkCommand = new VisitBuyLinkCommand();
    }
}
