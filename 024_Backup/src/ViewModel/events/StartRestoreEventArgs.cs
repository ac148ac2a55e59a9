/*
 * Routed event arguments that carry the RestoreProgressModel of a restore being started.
 */
using System.Windows;

namespace Backup.ViewModel.events
{
    public class StartRestoreEventArgs : RoutedEventArgs
    {
        public RestoreProgressModel RestoreProgressModel { get; internal set; }

        public StartRestoreEventArgs(RestoreProgressModel model)
        {
            RestoreProgressModel = model;
        }
    }
}
