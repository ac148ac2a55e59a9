/*
 * Backs one notification: a plain title and message, or a list of items with available updates.
 * The update constructors build the text from application string resources and subscribe to each
 * item's PropertyChanged. When no listed item still has UpdateAvailable set, the handler hides the
 * current notification through App.NotificationManager. The start and ignore commands run the
 * matching command on one item, then either drop that item from the list or close the
 * notification. Closing unsubscribes from the remaining items and raises ClosingRequest for the
 * view to act on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AbCommons.Commands;
using AbCommons.ViewModels;
using VelroRix.Model;

namespace VelroRix.ViewModel.ViewModels
{
    public class NotificationViewModel : BaseViewModel
    {
        private string _title;
        private string _message;
        private int _duration;
        private bool _isLoaded;
        private bool _isUpdate;
        /// <summary>
        /// Starts as an empty list, so a plain notification has no items and CloseNotification's
        /// loop does nothing.
        /// </summary>
        private List<BaseItemViewModel> _updates = new List<BaseItemViewModel>();
        /// <summary>
        /// Raised only by CloseNotification.
        /// </summary>
        public event EventHandler ClosingRequest;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                InvokePropertyChanged();
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                InvokePropertyChanged();
            }
        }

        public int Duration
        {
            get => _duration;
            set
            {
                _duration = value;
                InvokePropertyChanged();
            }
        }

        public bool IsLoaded
        {
            get => _isLoaded;
            set
            {
                _isLoaded = value;
                InvokePropertyChanged();
            }
        }

        public List<BaseItemViewModel> Updates
        {
            get => _updates;
            set
            {
                _updates = value;
                InvokePropertyChanged();
            }
        }

        public bool IsUpdate
        {
            get => _isUpdate;
            private set
            {
                _isUpdate = value;
                InvokePropertyChanged();
            }
        }

        public NotificationType Type { get; private set; }
        public ICommand StartUpdateCommand { get; set; }
        public ICommand IgnoreUpdateCommand { get; set; }
        public ICommand CloseNotificationCommand { get; set; }

        /// <summary>
        /// Plain notification: Title and Message stay null until the caller sets them, and Updates
        /// stays empty.
        /// </summary>
        public NotificationViewModel(int duration = 5)
        {
            Type = NotificationType.Default;
            Duration = duration;
            InitCommands();
        }

        /// <summary>
        /// The resource keys must exist, because TryFindResource returns null for a missing key and
        /// string.Format would then throw. The version-specific text is used only when the item has
        /// UpdateVersionInfo.
        /// </summary>
        public NotificationViewModel(BaseItemViewModel baseItemViewModel, int duration = 5)
        {
            Type = NotificationType.Update;
            IsUpdate = true;
            Updates = new List<BaseItemViewModel> {baseItemViewModel};
            Duration = duration;

            Title = (string) Application.Current.TryFindResource("Agent.Notificaton.Title.UpdateAvailable");
            if (baseItemViewModel.UpdateVersionInfo != null)
                Message = string.Format(
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.UpdateAvailable2"),
                    baseItemViewModel.Name, baseItemViewModel.UpdateVersionInfo.DisplayVersion);
            else
                Message = string.Format(
                    (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.UpdateAvailable"),
                    baseItemViewModel.Name);

            InitCommands();
            // Unsubscribed again either in UpdateAvailableChanged or in CloseNotification.
            baseItemViewModel.PropertyChanged += UpdateAvailableChanged;
        }

        public NotificationViewModel(List<BaseItemViewModel> updates, int duration = 5)
        {
            Type = NotificationType.Update;
            IsUpdate = true;
            // The caller's list is stored as is, not copied, so RemoveOrClose later removes items
            // from that same list.
            Updates = updates;
            Duration = duration;

            Title = (string) Application.Current.TryFindResource("Agent.Notificaton.Title.UpdatesAvailable");
            Message = (string) Application.Current.TryFindResource("Agent.Notificaton.Desc.UpdatesAvailable");

            InitCommands();

            foreach (var baseItemViewModel in Updates)
                baseItemViewModel.PropertyChanged += UpdateAvailableChanged;
        }

        private void InitCommands()
        {
            StartUpdateCommand = new RelayCommand(StartUpdate);
            IgnoreUpdateCommand = new RelayCommand(IgnoreUpdate);
            CloseNotificationCommand = new RelayCommand(CloseNotification);
        }

        /// <summary>
        /// Reacts only to UpdateAvailable changes. For example, with items A and B, when A's flag
        /// changes while B's is still true, nothing is hidden and A is unsubscribed. When B's flag
        /// then turns false, the notification is hidden. An item is unsubscribed after its first
        /// such change, whatever the new value.
        /// </summary>
        private void UpdateAvailableChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("UpdateAvailable"))
            {
                if (!Updates.Any(x => x.UpdateAvailable))
                    App.NotificationManager.HideCurrentNotification();

                if (sender is BaseItemViewModel baseItemViewModel)
                {
                    // Matches by AppId rather than by reference and takes the first item with that
                    // id.
                    var update =
                        Updates.FirstOrDefault(
                            x => x.AppId == baseItemViewModel.AppId);
                    if (update != null)
                        update.PropertyChanged -= UpdateAvailableChanged;
                }
            }
        }

        /// <summary>
        /// If the command parameter is not a BaseItemViewModel, no item command runs, but
        /// RemoveOrClose still runs with null. A single-item notification then closes; otherwise
        /// nothing is removed.
        /// </summary>
        private void StartUpdate(object obj)
        {
            var baseItemViewModel = obj as BaseItemViewModel;
            baseItemViewModel?.StartUpdateCommand.Execute(null);
            RemoveOrClose(baseItemViewModel);
        }

        private void IgnoreUpdate(object obj)
        {
            var baseItemViewModel = obj as BaseItemViewModel;
            baseItemViewModel?.IgnoreUpdateCommand.Execute(null);
            RemoveOrClose(baseItemViewModel);
        }

        /// <summary>
        /// With one item left, the notification closes without removing it, so CloseNotification
        /// still unsubscribes that item. With three items, one is removed and the two that remain
        /// are reassigned.
        /// </summary>
        private void RemoveOrClose(BaseItemViewModel baseItemViewModel)
        {
            if (Updates.Count == 1)
                CloseNotification(null);
            else
            {
                Updates.Remove(baseItemViewModel);
                // Re-assigns the same list so that bound views, which ignore a set to an identical
                // reference, reload the remaining items.
                var remaining = Updates;
                Updates = null;
                Updates = remaining;
            }
        }

        /// <summary>
        /// The command parameter is ignored. Unsubscribing comes before the event, so items no
        /// longer reach this notification once it is closed.
        /// </summary>
        private void CloseNotification(object obj)
        {
            foreach (var baseItemViewModel in Updates)
                baseItemViewModel.PropertyChanged -= UpdateAvailableChanged;
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
