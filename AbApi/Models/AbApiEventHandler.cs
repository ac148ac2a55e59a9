using AbApi.Interfaces;
using AbLog.Interfaces;

namespace AbApi.Models
{
    /// <summary>
    /// A handler reads its data in Prepare, checks it in Validate, and acts in ExecuteInternal only when valid.
    /// </summary>
    public abstract class AbApiEventHandler : IAbApiEventHandler
    {
        public AbApiEventData Data { get; private set; }

        /// <summary>
        /// When set, the handler takes only this part of the event data.
        /// </summary>
        public string EventDataName { get; set; }

        public IAbLog Logger { get; set; }

        public abstract void Prepare();

        public abstract bool Validate();

        public abstract void ExecuteInternal();

        public void Execute(AbApiEventData eventData)
        {
            Data = string.IsNullOrEmpty(EventDataName) ? eventData : new AbApiEventData(eventData.AppName, eventData.Data?[EventDataName]);
            Prepare();
            if (Validate())
            {
                ExecuteInternal();
            }
            else
            {
                Logger?.Warn(GetType().Name + ": the event data for " + Data.AppName + " is not valid.");
            }
        }
    }
}
