/*
 * Contract for making, ending, cancelling, restoring and removing registry backups kept in a
 * folder, and for listing the sets stored there.
 */
using ZenvaViaWrapper.Backup.Model;
using System.Collections.Generic;

namespace ZenvaViaWrapper.Backup.Interfaces
{
  public interface IRegistryBackupProvider
  {
    bool SupportsEndBackup { get; }
    bool SupportsCancelBackup { get; }
    /// <summary>
    /// Returns an int status and passes the new backup's id out; the other methods take that id.
    /// </summary>
    int StartBackup(string folder, List<ZenvaViaBackupItem> registryEntries, out long id);
    //Try to end backup (if needed)
    int EndBackup(long id);
    //Try to cancel backup
    int CancelBackup(long id);

    void Restore(string folder, long id);

    void Remove(string folder, long id);
    List<IBackupSet> GetAllAvailableSets(string folder);
  }
}
