/*
 * Holds one shared instance of each window command, so markup and code refer to the same objects
 * through static fields.
 */
namespace Backup.ViewModel.commands
{
    public static class Command
    {
        public static readonly OpenEmergencyCommand OpenEmergency = new OpenEmergencyCommand();
        public static readonly OpenSettingsCommand OpenSettings = new OpenSettingsCommand();
        public static readonly CloseWindowCommand CloseWindow = new CloseWindowCommand();
        public static readonly MinimzeApplicationCommand MinimzeApplication = new MinimzeApplicationCommand();
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();
    }
}
