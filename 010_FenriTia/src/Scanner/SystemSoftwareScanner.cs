using Microsoft.Win32;

using ZenvaViaWrapper;

using FenriTia.Events;
using FenriTia.Interfaces;

namespace FenriTia.Scanner
{
	/// <summary>
	/// Scanner for Software registry.
	/// </summary>
	public class SystemSoftwareScanner : ScannerBase, IScanner
	{
		/// <summary>
		/// Occurs after an item entry was found.
		/// </summary>
		public event EntryFoundEvent OnEntryFound = (resultData) => { };

		/// <summary>
		/// Occurs after the property <see cref="ShouldExecute"/> has changed.
		/// </summary>
		public event ShouldExecuteChangedEvent OnShouldExecuteChanged = () => { };

		/// <summary>
		/// Occurs during when the scan made some progress.
		/// </summary>
		public event ScanProgressEvent OnScanProgress = (e) => { };

		/// <summary>
		/// Gets or sets the name of this scanner.
		/// </summary>
		public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

		/// <summary>
		/// Gets or sets a value indicting if this scanner should execute.
		/// </summary>
		public bool ShouldExecute { get { return _shouldExecute; } set { _shouldExecute = value; NotifyPropertyChanged("ShouldExecute"); OnShouldExecuteChanged(); } }

		/// <summary>
		/// Gets a value indicting if this scanner can execute.
		/// </summary>
		public bool CanExecute { get { return _canExecute; } }

		/// <summary>
		/// Fields for the properties.
		/// </summary>
		private readonly bool _canExecute;
		private bool _shouldExecute;
		/// <summary>
		/// Null until a caller sets Name; ToString covers that case.
		/// </summary>
		private string _name = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SystemSoftwareScanner()
		{
			_canExecute = true;
			// Set through the property, not the field, so the property-changed notification and
			// OnShouldExecuteChanged fire once during construction; the no-op default handler
			// keeps the event call from throwing before anyone subscribes.
			ShouldExecute = true;
		}

		/// <summary>
		/// Initialization. Returns <code>true</code> if everything is fine, otherwise <code>false</code>.
		/// </summary>
		public bool Init()
		{
			// Fails only when CanExecute is false, which the constructor never allows, so this
			// currently always returns true.
			if (!CanExecute) { return false; }

			return true;
		}

		/// <summary>
		/// Executes this scanner.
		/// </summary>
		public void Execute()
		{
			// Returns at once when disabled or deselected; past this guard no scan work is done,
			// so no entry or progress events are raised.
			if (!CanExecute || !ShouldExecute) { return; }
		}

		/// <summary>
		/// Cleanup. Returns <code>true</code> if everything is fine, otherwise <code>false</code>.
		/// </summary>
		public bool CleanUp()
		{
			// Same rule as Init: false only when the scanner cannot execute.
			if (!CanExecute) { return false; }

			return true;
		}

		/// <summary>
		/// Override of the ToString() method.
		/// </summary>
		public override string ToString()
		{
			// A null, empty or whitespace-only name falls back to the fixed display text, so lists
			// never show a blank scanner.
			return (string.IsNullOrWhiteSpace(_name) ? "System Software" : _name);
		}
	}
}
