/*
 * Exposes a 64-bit count of a state's countable entries.
 */
namespace ChuckCore.Model.Interfaces {
	public interface ICountableEntriesState {
		long NumberOfCountableEntries { get; }
	}
}
