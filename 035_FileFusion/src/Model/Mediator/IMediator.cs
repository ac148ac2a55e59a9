/*
 * A token-keyed message contract: callbacks registered under a token receive notifications, with
 * or without an argument.
 */
using System;

namespace FileFusion.Model.Mediator
{
    public interface IMediator
    {
        void Register(MediatorToken token, Action<object> callback);
        void Unregister(MediatorToken token, Action<object> callback);

        void NotifyColleagues(MediatorToken token);
        void NotifyColleagues(MediatorToken token, object args);
    }
}
