using System;
using System.Collections.Generic;
using BeatStar.Gui.Patterns.Interfaces;

namespace BeatStar.Gui.Patterns
{
    /// <summary>
    /// Hands each message to every callback registered for its token, in the order of registration, on the
    /// sender's thread.
    /// </summary>
    public class Mediator : IMediator
    {
        private readonly Dictionary<MediatorToken, List<Action<object>>> _callbacks = new Dictionary<MediatorToken, List<Action<object>>>();

        public static Mediator Instance { get; } = new Mediator();

        public void Register(MediatorToken token, Action<object> callback)
        {
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(token, out var callbacks))
                {
                    _callbacks[token] = callbacks = new List<Action<object>>();
                }
                callbacks.Add(callback);
            }
        }

        public void NotifyColleagues(MediatorToken token, object args = null)
        {
            Action<object>[] callbacks;
            lock (_callbacks)
            {
                if (!_callbacks.TryGetValue(token, out var registered))
                {
                    return;
                }
                callbacks = registered.ToArray();
            }
            foreach (var callback in callbacks)
            {
                callback(args);
            }
        }
    }
}
