/*
 * A status row that groups up to three security items. Status is MaxItems minus the number of
 * installed items. Icon, StatusBackground and StatusText are all derived from Status whenever they
 * are read. AddItem subscribes to each item's changes, and both adding an item and an item's
 * Installed change re-raise all four derived properties. Title and status text are resource keys,
 * resolved from application resources when they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AbCommons.ViewModels;
using VelroRix.Resources.Images;

namespace VelroRix.ViewModel.ViewModels
{
    public class SecurityRowViewModel : BaseViewModel
    {
        private readonly string _title;
        private readonly Dictionary<int, string> _statusTexts;
        /// <summary>
        /// One instance of each icon per row. Icon returns the same control each time instead of
        /// building a new one.
        /// </summary>
        private readonly ExclamationMark _exklamationMark = new ExclamationMark()
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };
        private readonly Check _check = new Check()
        {
            Color = Brushes.White,
            MouseOverColor = Brushes.White
        };

        public ObservableCollection<SecurityItemViewModel> SecurityItemViewModels { get; set; }
        
        public int Status
        {
            // Empty slots count as not installed. For example, two items that are both installed
            // give 3 - 2 = 1, not 0.
            get
            {
                int installdCount = SecurityItemViewModels.Count(x => x.Installed);
                return MaxItems - installdCount;
            }
        }

        public UserControl Icon
        {
            get
            {
                int status = Status;
                // Status 2 or 3 shows the exclamation mark; 0 or 1 shows the check.
                if (status == 2 || status == 3)
                {
                    return _exklamationMark;
                }
                return _check;
            }
        }

        public SolidColorBrush StatusBackground
        {
            get
            {
                // 2 gives the warning colour and 3 the red colour, both built from Color
                // resources. 0 and 1 use the ready-made green brush.
                int status = Status;
                if (status == 2)
                {
                    return new SolidColorBrush((Color) Application.Current.TryFindResource("AgentWarningColor"));
                }
                else if (status == 3)
                {
                    return new SolidColorBrush((Color) Application.Current.TryFindResource("AgentRedColor"));
                }
                return (SolidColorBrush) Application.Current.TryFindResource("Agent.Green");
            }
        }

        public string StatusText
        {
            // The dictionary needs a key for every possible Status from 0 to 3. A missing key
            // throws a KeyNotFoundException.
            get { return (string) Application.Current.TryFindResource(_statusTexts[Status]); }
        }
        public string Title
        {
            get { return (string) Application.Current.TryFindResource(_title); }
        }

        public int MaxItems
        {
            get { return 3; }
        }

        public SecurityRowViewModel(string title, Dictionary<int, string> statusTexts)
        {
            _title = title;
            _statusTexts = statusTexts;
            SecurityItemViewModels = new ObservableCollection<SecurityItemViewModel>();
        }

        public void AddItem(SecurityItemViewModel vm)
        {
            // Items beyond the third are silently dropped. Adding the same item twice fills two
            // slots and subscribes twice.
            if (SecurityItemViewModels.Count < MaxItems)
            {
                SecurityItemViewModels.Add(vm);
                TriggerStatusChanged();
                vm.PropertyChanged += SecurityItemChanged;
            }
        }

        private void SecurityItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Installed"))
            {
                TriggerStatusChanged();
            }
        }

        private void TriggerStatusChanged()
        {
            InvokePropertyChanged("Status");
            InvokePropertyChanged("StatusText");
            InvokePropertyChanged("StatusBackground");
            InvokePropertyChanged("Icon");
        }
    }
}
