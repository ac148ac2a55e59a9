using VelneRa.Enums;
using VelneRa.Helpers;
using System.ComponentModel;

namespace VelneRa.Interfaces
{
    /// <summary>
    /// Raises property change notifications so bound views can follow edits to an entry.
    /// </summary>
    public interface IAutostartEntry : INotifyPropertyChanged
    {
        #region properties

        string Name { get; }

        string Path { get; }

        string PathWithParameter { get; }

        string Arguments { get; }

        bool IsEnabled { get; }

        Location Location { get; }

        Status Status { get; }

        StartUser StartUser { get; }

        AutorunType AutorunType { get; }

        /// <summary>
        /// This is the only settable member; the others are read-only through the interface.
        /// </summary>
        int UserRating { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Checks if the the actual entry already exists
        /// </summary>      
        bool Exists { get; }

        /// <summary>
        /// Create the autostart entry if not exists
        /// </summary>
        void Create();

        /// <summary>
        /// Delete the autostart entry if exists
        /// </summary>
        void Delete();

        /// <summary>
        /// Change the status of the autostart entry (disable/enable)
        /// </summary>
        /// <param name="newStatus">New status that should be applied on the entry</param>
        void ChangeStatus(Status newStatus);

        /// <summary>
        /// Change the start user of the autostart entry (startup user/local machine)
        /// </summary>
        /// <param name="newStartUser">New start user that should be applied on the entry</param>
        void ChangeStartUser(StartUser newStartUser);
        
        /// <summary>
        /// Returns a new instance of an AutostartEntry (deep copy), such as a copy constructor
        /// </summary>
        IAutostartEntry Clone();

        #endregion
    }
}
