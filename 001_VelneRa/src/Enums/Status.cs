namespace VelneRa.Enums
{
	/// <summary>
	/// Status of an autostart entry
	/// </summary>
	public enum Status
	{
		/// <summary>
		/// Delayed counts as an enabled state when a task status is changed.
		/// </summary>
		Activated = 1,
		Deactivated = 2,
		Delayed = 3,
		Blocked = 4,
		Deleted = 5
	}
}
