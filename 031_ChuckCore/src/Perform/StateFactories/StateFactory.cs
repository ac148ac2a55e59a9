/*
 * Base for scanners that search for one pattern and collect the states they find. A subclass
 * implements ExecuteScanForPattern and calls AddState for each find. AddState stores the state and
 * raises StateCreated on the thread pool, so handlers run concurrently with the scan and in no set
 * order. The other events can be raised only by subclasses, through the protected invoke methods.
 */
using System.Collections.Generic;
using System.Threading;

namespace ChuckCore.Perform.StateFactories
{
    public abstract class StateFactory<T, S>
    {
        #region events

        public event ThreadExceptionEventHandler ThreadException;

        protected void InvokeThreadException(ThreadExceptionEventArgs e)
        {
            // The handler is copied first so that an unsubscribe between the null test and the
            // call cannot cause a null call.
            ThreadExceptionEventHandler handler = ThreadException;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal delegate void DPatternScanStep();

        //used to inform the ui that the scan step started
        internal event DPatternScanStep ScanStarted;

        protected void InvokeScanStarted()
        {
            DPatternScanStep handler = ScanStarted;
            if (handler != null)
            {
                handler();
            }
        }

        //used to inform the ui that the scan step has been completed
        internal event DPatternScanStep ScanFinished;

        protected void InvokeScanFinished()
        {
            DPatternScanStep handler = ScanFinished;
            if (handler != null)
            {
                handler();
            }
        }

        public delegate void DStateCreated(S state);

        //used to inform the ui that a new state has been created
        internal event DStateCreated StateCreated;

        private void InvokeStateCreated(S newPattern, bool invokeAsync = false)
        {
            DStateCreated handler = StateCreated;
            if (handler == null) return;
            if (invokeAsync)
            {
                // The handler is captured when the work is queued, so subscribers added later are
                // not called for this state.
                ThreadPool.QueueUserWorkItem(state => handler(newPattern));
            }
            else
            {
                handler(newPattern);
            }
        }
        #endregion

        #region fields
        /// <summary>
        /// Only the starting capacity; the list grows past it.
        /// </summary>
        private const int INITIAL_STATES_SIZE = 1000;

        private readonly T _pattern;

        #endregion

        #region Properties

        internal T Pattern
        {
            get { return _pattern; }
        }

        /// <summary>
        /// Returns the live list, so callers see states as they are added.
        /// </summary>
        internal List<S> States
        {
            get { return _states; }
        }

        #endregion

        internal abstract void ExecuteScanForPattern();

        #region private fields

        // list<> for storing the State(s) this pattern can find 
        private List<S> _states = new List<S>(INITIAL_STATES_SIZE);

        #endregion



        internal StateFactory(T pattern)
        {
            _pattern = pattern;
        }

        #region helper methods

        /// <summary>
        /// The state is stored before the event is raised, so a handler can find it in States.
        /// </summary>
        protected void AddState(S state, bool invokeStateCreated = true)
        {
            States.Add(state);
            if (invokeStateCreated)
                InvokeStateCreated(state, true);
        }
        #endregion
    }
}
