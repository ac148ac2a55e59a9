using VelroRix.Model.Items;
using VelroRix.View;

namespace VelroRix.ViewModel.ViewModels
{
    /// <summary>
    /// Unknown = 0 is the value before any download state is set.
    /// </summary>
    public enum UpdateState
    {
        Unknown = 0,
        /// <summary>
        /// No download runs; the same value as Unknown, so a new item starts here.
        /// </summary>
        UpdateNone = 0,
        UpdateDownloading = 1,
        UpdateDownloaded = 2
    }
}
