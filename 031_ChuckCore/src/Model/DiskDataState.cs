/*
 * Base for states that belong to a disk: the constructor records the disk and an optional parent
 * directory and adds the state to the disk's child list, so the disk must not be null. Subclasses
 * supply deletion, naming, size and the existence check, and the ones shown check DeletePrevented
 * before deleting.
 */
using Shredder;
using ChuckCore.Model.Interfaces;

namespace ChuckCore.Model
{
    /// <summary>
    /// Child of DiskState - a state bind to the disk
    /// </summary>
    public abstract class DiskDataState : AbstractState, IDeletableState
    {
        private readonly DirectoryState _parentDirectory;
        private readonly DiskState _disk;
        
        #region IDeletableState members which are not implemented hear
        public abstract bool Delete();
        public abstract bool DeleteWithShredder(Shredder.Shredder.DeleteMethods deleteMethod, object syncLockForFileShredder);
        #endregion

        public abstract string GetName();

        public abstract long Size { get; }

        public DirectoryState ParentDirectory
        {
            get { return this._parentDirectory; }
        }

        public DiskState Disk
        {
            get { return this._disk; }
        }

        protected DiskDataState(DiskState disk, DirectoryState parentDirectory = null)
        {
            this._disk = disk;
            this._parentDirectory = parentDirectory;
            // Picks DiskState's DiskDataState overload, so the state lands in the disk's own list
            // rather than the inherited AbstractState list.
            this._disk.AddChildState(this);
        }

        public bool DeletePrevented { get; set; }

        public abstract bool CheckDataExists();
    }
}
