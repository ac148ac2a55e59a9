/*
 * Lists the message keys the mediator dispatches on. They cover view switching, navigation
 * visibility and locking, scan events, share, tutorial and shutdown dialogs, and optimizing flags.
 */
namespace FileFusion.Model.Mediator
{
    /// <summary>
    /// The payload is passed as object, so each sender and its registered callbacks must agree on
    /// what value, if any, accompanies a given token.
    /// </summary>
    public enum MediatorToken
    {
        ChangeView,
        ChangeToScanView,
        ChangeViewToExpertSettings,
        ChangeToReportView,
        ChangeToTrialExpiredView,
        ChangeToLastView,
        HideNavigation,
        ShowNavigation,
        LockNavigation,
        UnlockNavigation,
        CurrentNavigationCategory,
        RotateToggleButon,
        ToggleNavigationPanel,
        TriggerScanCompleteAnimation,
        SetScanSource,
        SetAlgorithm,
        AddToBlacklist,
        ScanCancelled,
        ShowShareDialog,
        HideShareDialog,
        SetShareInformation,
        UpdateSpeedScale,
        Eclipse,
        Sunrise,
        BlockNavigation,
        UnblockNavigation,
        BlockSettings,
        UnblockSettings,
        UpdateBreadcrumb,
        SwitchShareMethod,
        SwitchShareMethodBack,
        OpenTutorial,
        CloseTutorial,
        SetOptimizingFlag,
        UnsetOptimizingFlag,
        RaiseShutdownDialog,
        CloseShutdownDialog,
        DeselectAllNavigationItems
    }
}
