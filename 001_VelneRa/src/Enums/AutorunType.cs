/*
 * Kinds of autostart source an entry reports; task scheduler entries set TaskScheduler.
 */
namespace VelneRa.Enums
{
    public enum AutorunType
    {
        /// <summary>
        /// Unnumbered members count from zero, so reordering changes their values.
        /// </summary>
        UserRun,
        UserRunOnce,
        LocalRun,
        LocalRunOnce,
        LocalRunOnceEx,
        LocalRunWow6432,
        LocalRunOnceWow6432,
        LocalServices,
        LocalServicesOnce,
        UserSpecialRun,
        UserSpecialLoad,
        LocalSpecialRun,
        LocalSpecialLoad,
        UserPolicies,
        LocalPolicies,
        UserAutorun,
        AllUsersAutorun,
        TaskScheduler,
    }
}
