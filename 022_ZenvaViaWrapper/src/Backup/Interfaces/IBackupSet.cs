/*
 * Describes one stored backup set by its id, description, creation time and file path.
 */
using System;

namespace ZenvaViaWrapper.Backup.Interfaces
{
  public interface IBackupSet
  {
    DateTime CreationTime { get; }
    string Description { get; }
    uint Id { get; }
    string BackupFilePath { get; }
  }
}
