using VelneRa.Models;

namespace VelneRa.Interfaces
{
    public interface IStartupController
    {
        #region Methods        

        /// <summary>
        /// The startup folder leaves deactivated entries out unless asked for; the registry and the
        /// task scheduler always list them, so that a deactivated entry can be activated again.
        /// </summary>
        Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false);

        #endregion
    }
}
