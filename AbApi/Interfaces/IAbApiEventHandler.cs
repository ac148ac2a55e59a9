using AbApi.Models;
using AbLog.Interfaces;

namespace AbApi.Interfaces
{
    public interface IAbApiEventHandler
    {
        IAbLog Logger { get; set; }

        void Execute(AbApiEventData eventData);
    }
}
