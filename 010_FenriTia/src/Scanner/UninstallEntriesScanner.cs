/*
 * Provides a scanner that takes part in the IScanner contract with a fixed CanExecute of true and
 * a user-settable ShouldExecute flag. Init and CleanUp report CanExecute, and Execute returns at
 * once unless both flags are true.
 */
using Microsoft.Win32;

using ZenvaViaWrapper;

using FenriTia.Events;
using FenriTia.Interfaces;

namespace FenriTia.Scanner
{
	public class UninstallEntriesScanner : ScannerBase, IScanner
	{
		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event EntryFoundEvent OnEntryFound = (resultData) => { };
		public event ShouldExecuteChangedEvent OnShouldExecuteChanged = () => { };

		public event ScanProgressEvent OnScanProgress = (e) => { };

		public string Name { get { return _name; } set { _name = value; NotifyPropertyChanged("Name"); } }

		/// <summary>
		/// Notifies on every set, even when the value is unchanged.
		/// </summary>
		public bool ShouldExecute { get { return _shouldExecute; } set { _shouldExecute = value; NotifyPropertyChanged("ShouldExecute"); OnShouldExecuteChanged(); } }

		public bool CanExecute { get { return _canExecute; } }

		/// <summary>
		/// Fields for the properties.
		/// </summary>
		private readonly bool _canExecute;
		private bool _shouldExecute;
		private string _name = null;

		public UninstallEntriesScanner()
		{
			_canExecute = true;
			// Assigned through the property, so construction already raises both notifications.
			ShouldExecute = true;
		}

		public bool Init()
		{
			if (!CanExecute) { return false; }

			return true;
		}

		public void Execute()
		{
			if (!CanExecute || !ShouldExecute) { return; }
		}

		public bool CleanUp()
		{
			if (!CanExecute) { return false; }

			return true;
		}

		public override string ToString()
		{
			// A null, empty or whitespace name falls back to the default label.
			return (string.IsNullOrWhiteSpace(_name) ? "Uninstall Entries" : _name);
		}
	}
}
