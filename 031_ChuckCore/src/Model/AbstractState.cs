/*
 * Forms the base of a state tree in which every state, on construction, takes the next value of a
 * shared static counter as its Id and uses that Id as its hash code. A state built with a
 * ComputerState adds itself to that computer's children, while the parameterless constructor skips
 * this. Each state keeps its own child collection. Subclasses supply the pattern and a display
 * name, and IsBlacklisted defaults to false.
 */
using System.Collections.Generic;
using ChuckCore.Collections;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// <see cref="AbstractState"/>:
    /// * contains links to parent an collection of child states
    /// * every state has their unique id
    /// * has `computer` that contains all root states. 
    /// </summary>
    public abstract class AbstractState: IHasChildStates<AbstractState>
    {
        #region Private static members

        /// <summary>
        /// Only grows: the first state created gets Id 1, the next 2, and so on for the life of the
        /// process.
        /// </summary>
        private static int _highestId = 0;
        private static readonly object HighestIdLock = new object();
        #endregion

        public abstract CPattern Pattern { get; }
        public abstract string GetSimpleName();

        /// <summary>
        /// A mechanism to guarantee unique states: database, genereted final computer etc.
        /// </summary>
        protected int Id { get; private set; }
        public ComputerState Computer
        {
            get { return this._computer; }
        }
        public  object ParallelsSyncLock = new object(); 
        private readonly ICollection<AbstractState> _childStates = new StateCollection<AbstractState>();
        private readonly ComputerState _computer;

        #region Constructors
        public AbstractState() 
        {
            GenerateId();
        }

        /// <summary>
        /// computer must not be null, since AddChildState is called on it before the Id is
        /// assigned.
        /// </summary>
        public AbstractState(ComputerState computer)
        {
            this._computer = computer;
            this._computer.AddChildState(this);
            GenerateId();
        }

        private void GenerateId()
        {
            lock (HighestIdLock)
            {
                // Pre-increment under the lock keeps two threads from receiving the same Id.
                this.Id = ++_highestId;
            }
        }
        #endregion

        #region Manage child states

        public void AddChildState(AbstractState state)
        {
            this._childStates.Add(state);
        }

        public void RemoveChildState(AbstractState state)
        {
            this._childStates.Remove(state);
        }

        public void ClearChildStates()
        {
            this._childStates.Clear();
        }

        public virtual bool IsBlacklisted(System.Collections.Generic.IDictionary<long, bool> ignoredPatternIds)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Equals is not overridden, so equality stays by reference while the hash comes from the
        /// Id.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id;
        }
    }
}
