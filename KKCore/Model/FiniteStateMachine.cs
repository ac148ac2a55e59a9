using System;
using System.Collections.Generic;

namespace KKCore.Model
{
    /// <summary>
    /// The program's states: Created, then Initialising on StartApp, Running on AppInitialised, and Finalising on
    /// ExitApp from Initialising or Running. An event the current state doesn't take is ignored.
    /// </summary>
    public class FiniteStateMachine
    {
        private static readonly Dictionary<(BaseState, BaseEvent), BaseState> Transitions = new Dictionary<(BaseState, BaseEvent), BaseState>
        {
            { (BaseState.Created, BaseEvent.StartApp), BaseState.Initialising },
            { (BaseState.Initialising, BaseEvent.AppInitialised), BaseState.Running },
            { (BaseState.Initialising, BaseEvent.ExitApp), BaseState.Finalising },
            { (BaseState.Running, BaseEvent.ExitApp), BaseState.Finalising }
        };

        public BaseState State { get; private set; } = BaseState.Created;

        /// <summary>
        /// Raised with the new state after each change.
        /// </summary>
        public event Action<BaseState> StateEntered;

        /// <summary>
        /// Returns whether the event changed the state.
        /// </summary>
        public bool FireEvent(BaseEvent baseEvent)
        {
            if (!Transitions.TryGetValue((State, baseEvent), out BaseState next))
            {
                return false;
            }
            State = next;
            StateEntered?.Invoke(next);
            return true;
        }
    }
}
