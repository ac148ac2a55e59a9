using AbDefault.ViewModel.Commands;
using PCFresh.ViewModel.Commands;

namespace PCFresh.Helper
{
    /// <summary>
    /// Contains data for the application to the respective tasks for the commands
    /// </summary>
    public static class CommandHelper
    {

        /// <summary>
        /// the command for closing the application
        /// </summary>
        public static readonly CloseApplicationCommand CloseApplication = new CloseApplicationCommand();

        /// <summary>
        /// the command to show the application
        /// </summary>
        public static readonly ShowApplicationCommand ShowApplication = new ShowApplicationCommand();

        /// <summary>
        /// the command to minimize the application
        /// </summary>
        public static readonly MinimizeApplicationCommand MinimzeApplication = new MinimizeApplicationCommand();

        /// <summary>
        /// the command to resize the application
        /// </summary>
        public static readonly ToggleApplicationSizeCommand ToggleApplication = new ToggleApplicationSizeCommand();

        /// <summary>
        /// the command to hide the application
        /// </summary>
        public static readonly HideApplicationCommand HideApplication = new HideApplicationCommand();


    }
}
