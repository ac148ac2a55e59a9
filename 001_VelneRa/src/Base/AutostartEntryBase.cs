using System;
using System.ComponentModel;
using VelneRa.Enums;
using VelneRa.Interfaces;

namespace VelneRa.Base
{
    /// <summary>
    /// What every autostart entry holds (name, program, arguments, state, user and kind) with change
    /// notification; the kinds write themselves to their store.
    /// </summary>
    public abstract class AutostartEntryBase : IAutostartEntry, IEquatable<AutostartEntryBase>
    {
        private string _name;
        private string _path;
        private string _arguments;
        private Status _status;
        private StartUser _startUser;
        private AutorunType _autorunType;
        private int _userRating = (int)Enums.UserRating.NotLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; OnPropertyChanged("Path"); OnPropertyChanged("PathWithParameter"); }
        }

        public string Arguments
        {
            get { return _arguments; }
            set { _arguments = value; OnPropertyChanged("Arguments"); OnPropertyChanged("PathWithParameter"); }
        }

        /// <summary>
        /// The command line as the registry stores it: the quoted path followed by the arguments,
        /// or the bare path when there are none.
        /// </summary>
        public string PathWithParameter
        {
            get { return string.IsNullOrEmpty(Arguments) ? Path : "\"" + Path + "\" " + Arguments; }
        }

        public Status Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// A delayed entry still starts.
        /// </summary>
        public bool IsEnabled
        {
            get { return Status == Status.Activated || Status == Status.Delayed; }
        }

        public StartUser StartUser
        {
            get { return _startUser; }
            set { _startUser = value; OnPropertyChanged("StartUser"); }
        }

        public AutorunType AutorunType
        {
            get { return _autorunType; }
            set { _autorunType = value; OnPropertyChanged("AutorunType"); OnPropertyChanged("Location"); }
        }

        public Location Location
        {
            get
            {
                switch (AutorunType)
                {
                    case AutorunType.TaskScheduler: return Location.TaskScheduler;
                    case AutorunType.UserAutorun:
                    case AutorunType.AllUsersAutorun: return Location.Autostart;
                    default: return Location.Registry;
                }
            }
        }

        public int UserRating
        {
            get { return _userRating; }
            set { _userRating = value; OnPropertyChanged("UserRating"); }
        }

        public abstract bool Exists { get; }

        public abstract void Create();

        public abstract void Delete();

        public abstract void ChangeStatus(Status newStatus);

        public abstract void ChangeStartUser(StartUser newStartUser);

        public abstract IAutostartEntry Clone();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Built from what identifies an entry: kind, name, program and arguments.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 17;
            result = (result * 23) + AutorunType.GetHashCode();
            result = (result * 23) + (Name ?? string.Empty).GetHashCode();
            result = (result * 23) + (Path ?? string.Empty).GetHashCode();
            result = (result * 23) + (Arguments ?? string.Empty).GetHashCode();
            return result;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AutostartEntryBase);
        }

        public bool Equals(AutostartEntryBase other)
        {
            return other != null && other.GetType() == GetType() && other.GetHashCode() == GetHashCode();
        }
    }
}
