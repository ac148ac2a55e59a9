/*
 * Implements the scanner contract with CanExecute fixed to false. Init and CleanUp therefore
 * return false, and Execute returns before doing any work. The class still raises change
 * notifications for Name and ShouldExecute, and ToString supplies its display name.
 */
#region

using FenriTia.Events;
using FenriTia.Interfaces;
using Microsoft.Win32;

#endregion

namespace FenriTia.Scanner
{
    public class HiddenKeyScanner : ScannerBase, IScanner
	{
		#region Fields

        //whether the scanner can run or not
		private readonly bool _canExecute;

	    private bool _shouldExecute;
	    private string _name;

		#endregion		


		#region Events

        public event EntryFoundEvent OnEntryFound = delegate { };
		public event ShouldExecuteChangedEvent OnShouldExecuteChanged = delegate { };
        public event ScanProgressEvent OnScanProgress = delegate { };

		#endregion

		#region Properties

	    public string Name
	    {
	        get { return _name;
	        }
	        set
	        {
	            _name = value;
                NotifyPropertyChanged("Name");
	        }
	    }


	    /// <summary>
		/// Determines whether the scanner will be executed or not
		/// </summary>
		public bool ShouldExecute
		{
			get { return _shouldExecute; }

			set
			{
				// Assigning ShouldExecute still raises the notification and
				// OnShouldExecuteChanged, even though this scanner cannot run.
				_shouldExecute = value;
                NotifyPropertyChanged("ShouldExecute");
                OnShouldExecuteChanged();
			}
		}

        /// <summary>
        /// If the scan can execute or not.
        /// </summary>
		public bool CanExecute
		{
		    get { return _canExecute;
		    }
		}

		#endregion

		#region Constructors

        /// <summary>
        /// Default constructor
		/// </summary>
		public HiddenKeyScanner()
		{

            // The constructor never sets _shouldExecute, so ShouldExecute stays false until a
            // caller assigns it. CanExecute stays false for the object's whole lifetime because
            // the field is readonly.
            _canExecute = false;
        }

		#endregion

		#region Public Methods

        public bool Init()
		{
			//Check if this can run
			if (!CanExecute)
				return false;

			
			return true;
		}

        public void Execute()
        {
            if (!CanExecute)
                return;


            // Because CanExecute is always false, this check is never reached, and no path through
            // Execute raises an event.
            if (!ShouldExecute)
                return;
        }

	    public bool CleanUp()
        {
            if (!CanExecute)
                return false;

            return true;
		}

		#endregion

		#region Internal Methods

        public override string ToString()
        {
            // A null, empty or whitespace Name falls back to the fixed display text.
            if (!string.IsNullOrWhiteSpace(_name))
                return _name;
            return "Hidden Keys";
        }


		#endregion
	}
}
