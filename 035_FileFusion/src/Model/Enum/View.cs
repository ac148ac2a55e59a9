/*
 * Enumerates the view identifiers used when switching the displayed screen.
 */
namespace FileFusion.Model.Enum
{
    public enum View
    {
        OneClick,
        Drives,
        Folders,
        Deduplication,
        Report,
        Undo,
        ExpertSettings,
        Settings,
        TrialExpired,
        TrialExpertSettings
    }
}
