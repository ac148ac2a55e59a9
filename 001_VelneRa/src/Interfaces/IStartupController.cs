using VelneRa.Models;

namespace VelneRa.Interfaces
{
    public interface IStartupController
    {
        #region Methods        

        /// <summary>
        /// Deactivated entries are left out unless asked for.
        /// </summary>
        Result<IAutostartEntry> GetAutostartEntries(bool includeDeactivated = false);

        #endregion
    }
}
