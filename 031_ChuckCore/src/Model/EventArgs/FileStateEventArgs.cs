using System.Collections.Generic;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model.EventArgs
{
    /// <summary>
    /// A state whose file the shredder has handled: the count of states handled so far out of the
    /// total, the groups it moves between, and whether its file was deleted.
    /// </summary>
    public class FileStateEventArgs : System.EventArgs
    {
        public FileStateEventArgs(IDictionary<string, IList<IDeletableState>> pathsToStatesMapping, IDeletableState state,
            int filesCounter, CGroup filesGroup, CGroup successGroup, CGroup failedGroup, int statesToBeDeletedCount, bool deleted = false)
        {
            PathsToStatesMapping = pathsToStatesMapping;
            State = state;
            FilesCounter = filesCounter;
            FilesGroup = filesGroup;
            SuccessGroup = successGroup;
            FailedGroup = failedGroup;
            StatesToBeDeletedCount = statesToBeDeletedCount;
            Deleted = deleted;
        }

        public IDictionary<string, IList<IDeletableState>> PathsToStatesMapping { get; private set; }
        public IDeletableState State { get; private set; }
        public int FilesCounter { get; private set; }
        public CGroup FilesGroup { get; private set; }
        public CGroup SuccessGroup { get; private set; }
        public CGroup FailedGroup { get; private set; }
        public int StatesToBeDeletedCount { get; private set; }
        public bool Deleted { get; private set; }
    }
}
