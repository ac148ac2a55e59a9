using System;

namespace BeatStar.Gui.Patterns.Interfaces
{
    public interface IMediator
    {
        void Register(MediatorToken token, Action<object> callback);

        void NotifyColleagues(MediatorToken token, object args = null);
    }
}
