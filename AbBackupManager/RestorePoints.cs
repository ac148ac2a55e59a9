// Stand-in for Windows System Restore (a Windows service): no restore point is set and none is listed.
using System.Collections.Generic;
using AbBackupManager.Model;

namespace AbBackupManager
{
    public partial class BackupController
    {
        public void SetRestorePoint()
        {
            log.Info("Restore points are not available here; none was set");
        }

        public List<RestorePointBackup> GetRestorePoints()
        {
            return new List<RestorePointBackup>();
        }
    }
}
