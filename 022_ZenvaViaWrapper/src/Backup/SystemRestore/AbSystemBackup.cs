// Stand-in for Windows system restore points (System Restore is a Windows service): closing a restore point does nothing here.
namespace ZenvaViaWrapper.Backup.SystemRestore
{
    public static class AbSystemBackup
    {
        public static void EndRestore(long id)
        {
        }
    }
}
