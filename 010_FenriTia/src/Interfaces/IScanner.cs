using FenriTia.Events;

namespace FenriTia.Interfaces
{
	/// <summary>
	/// Interface for all scanners in this library.
	/// </summary>
	public interface IScanner
	{
		/// <summary>
		/// Occurs after the property <see cref="ShouldExecute"/> has changed.
		/// </summary>
		event ShouldExecuteChangedEvent OnShouldExecuteChanged;

		/// <summary>
		/// Occurs after an item entry was found.
		/// </summary>
		event EntryFoundEvent OnEntryFound;

		/// <summary>
		/// Occurs during when the scan made some progress.
		/// </summary>
		event ScanProgressEvent OnScanProgress;

		/// <summary>
		/// Gets or sets a value indicting if this scanner should execute.
		/// </summary>
		bool ShouldExecute { get; set; }

		/// <summary>
		/// Gets a value indicting if this scanner can execute.
		/// </summary>
		bool CanExecute { get; }

		/// <summary>
		/// Gets or sets the name of this scanner.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Initialization. Returns <code>true</code> if everything is fine, otherwise <code>false</code>.
		/// </summary>
		bool Init();

		/// <summary>
		/// Executes this scanner.
		/// </summary>
		void Execute();

		/// <summary>
		/// Cleanup. Returns <code>true</code> if everything is fine, otherwise <code>false</code>.
		/// </summary>
		bool CleanUp();
	}
}
