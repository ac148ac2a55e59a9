/*
 * A WPF user control that shows one backup part as a version row. The static constructor registers
 * two dependency properties, Entry and IsSelected. When a binding changes either one, a shared
 * callback copies the new value into the CLR property of the same name, and that property's setter
 * raises PropertyChanged for the control's own XAML bindings. Setting Entry also derives the
 * LastAccessed and Size display strings, and Spacing drives ContainerMargin.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Backup.Api;
using Backup.Annotations;
using GuiUtils;

namespace Backup.View.Controls
{
    /// <summary>
    /// Interaction logic for VersionEntry.xaml
    /// </summary>
    public partial class VersionEntry : UserControl, INotifyPropertyChanged
    {
        private BackupPart _entry;
        private string _size;
        private string _lastAccessed;
        private double _spacing;
        private bool _isSelected;

        static VersionEntry()
        {
            // Entry defaults to null and IsSelected to false. Both use the same callback, which
            // tells them apart by the Property field of the event arguments.
            var entryMetadata = new FrameworkPropertyMetadata(null, PropertyChangedCallback);
            EntryProperty = DependencyProperty.Register("Entry", typeof(BackupPart), typeof(VersionEntry), entryMetadata);
            entryMetadata = new FrameworkPropertyMetadata(false, PropertyChangedCallback);
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(VersionEntry), entryMetadata);
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArguments)
        {
            // The callback is static, so it takes the instance from the dependency object and
            // ignores any sender that is not a VersionEntry.
            var versionEntry = dependencyObject as VersionEntry;
            if (versionEntry == null) { return; }
            if (eventArguments.Property == EntryProperty)
            {
                versionEntry.Entry = (BackupPart)eventArguments.NewValue;
            }
            else if(eventArguments.Property == IsSelectedProperty)
            {
                versionEntry.IsSelected = (bool)eventArguments.NewValue;
            }
        }

        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty EntryProperty;
        

        public VersionEntry()
        {
            InitializeComponent();

            // Registers the control under the name "Self" in its name scope, so that name can be
            // looked up from the control's markup.
            this.RegisterName("Self", this);
            var isInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }

        public BackupPart Entry
        {
            get { return _entry; }
            set
            {
                // Setting the same part again raises nothing and leaves the derived strings as
                // they are.
                if (Equals(value, _entry)) return;
                _entry = value;

                // The creation time is converted to local time and formatted as day.month.year
                // with 24-hour time. A null entry clears both strings, and Size holds the part's
                // Id as text.
                LastAccessed = value == null ? null : value.Created.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss");
                Size = value == null ? null : value.Id.ToString();
                OnPropertyChanged();
            }
        }

        
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value.Equals(_isSelected)) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Computed from Spacing, with the same width on all four sides, so it updates only when
        /// Spacing's setter raises a notice for it.
        /// </summary>
        public Thickness ContainerMargin
        {
            get
            {
                return new Thickness(Spacing);
            }
        }
        public double Spacing
        {
            get
            {
                return _spacing;
            }
            set
            {
                if (value.Equals(_spacing)) return;
                _spacing = value;
                OnPropertyChanged();
                // ContainerMargin has no field of its own, so its binding refreshes only because
                // of this second notice.
                OnPropertyChanged("ContainerMargin");
            }
        }
        public string Size
        {
            get { return _size; }
            set
            {
                if (value == _size) return;
                _size = value;
                OnPropertyChanged();
            }
        }
        public string LastAccessed
        {
            get { return _lastAccessed; }
            set
            {
                if (value == _lastAccessed) return;
                _lastAccessed = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means an unsubscribe on another thread cannot null it
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
