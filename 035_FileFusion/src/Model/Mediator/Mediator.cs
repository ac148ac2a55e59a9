/*
 * Routes notifications from senders to callbacks registered per token, through one process-wide
 * instance that is created lazily. Register keeps one list per token and skips a callback whose
 * declaring type and method name match one already listed, so a second object of the same class
 * registering the same handler is ignored. NotifyColleagues calls each listed callback in
 * registration order with the given argument, or with null. Tokens that have no list do nothing.
 */
using System;
using System.Collections.Generic;

namespace FileFusion.Model.Mediator {
    public class Mediator : IMediator {
        private static readonly Lazy<Mediator> lazy = new Lazy<Mediator>(() => new Mediator());

        public static Mediator Instance { get { return lazy.Value; } }

        private readonly IDictionary<MediatorToken, List<Action<object>>> PlDict = new Dictionary<MediatorToken, List<Action<object>>>();

        private Mediator() {
        }

        public void Register(MediatorToken token, Action<object> callback) {
            if (!PlDict.ContainsKey(token)) {
                List<Action<object>> list = new List<Action<object>>();
                list.Add(callback);
                PlDict.Add(token, list);
            }
            else {
                bool found = false;
                foreach (Action<object> item in PlDict[token]) {
                    if (item.Method.DeclaringType.FullName + "." + item.Method.Name == callback.Method.DeclaringType.FullName + "." + callback.Method.Name) {
                        found = true;
                    }
                }
                if (!found) {
                    PlDict[token].Add(callback);
                }
            }
        }

        public void Unregister(MediatorToken token, Action<object> callback) {
            if (PlDict.ContainsKey(token)) {
                // List.Remove compares delegates by target and method, so only the exact instance
                // that was registered is removed, unlike Register's check, which compares names
                // only.
                PlDict[token].Remove(callback);
            }
        }

        public void NotifyColleagues(MediatorToken token) {
            NotifyColleagues(token, null);
        }

        public void NotifyColleagues(MediatorToken token, object args) {
            if (PlDict.ContainsKey(token)) {
                // The list is enumerated directly, so a callback must not add or remove callbacks
                // for the same token while it runs.
                foreach (Action<object> callback in PlDict[token]) {
                    callback(args);
                }
            }
        }
    }
}
