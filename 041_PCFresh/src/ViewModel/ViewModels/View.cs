namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// contains all existing ViewmOdels for using a switch case to load it if it was called
    /// </summary>
    public enum View
    {

        /// <summary>
        /// Values are implicit from Dashboard = 0; inserting a member mid-list shifts every later
        /// value.
        /// </summary>
        Dashboard,
        Settings,
        Backup,
        PowerNow,
        Performance,
        Services,
        Adjustments,
        MiniTools,
        Autorun,
        AutorunCreate,
        SystemInformation,
        OpenWithList,
        DiskspaceConsumption,
        Assistant,
        MemoryOptimization,
        SetLoginInformation,
        ErrorPage,
        SMARTdata,
        Help,
        Manual,
        ExplorerEditor
    }
}
