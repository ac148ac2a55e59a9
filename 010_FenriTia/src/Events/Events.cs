namespace FenriTia.Events
{
	/// <summary>
	/// Occurs after an item entry was found.
	/// </summary>
	public delegate void EntryFoundEvent(RenvaToResultItem resultData);

	/// <summary>
	/// Occurs after a key or value was deleted.
	/// </summary>
	public delegate void EntryDeletedEvent(EntryDeletedEventArgs e);

	/// <summary>
	/// Occurs after the cleaning process has finished.
	/// </summary>
	public delegate void CleaningFinishedEvent();

	/// <summary>
	/// Occurs after the scanning process has finished.
	/// </summary>
	public delegate void ScanFinishedEvent();

	/// <summary>
	/// Occurs during when the scan made some progress.
	/// </summary>
	public delegate void ScanProgressEvent(ScanProgressEventArgs e);

	/// <summary>
	/// Occurs after an action like rename or delete was executed on entries that belong to this scanner.
	/// </summary>
	public delegate void ScannerGotDirtyEvent();

	/// <summary>
	/// Occurs after the property ShouldExecute of a scanner has changed.
	/// </summary>
	public delegate void ShouldExecuteChangedEvent();
}
