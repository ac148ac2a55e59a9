using System;

namespace FenriTia
{
	/// <summary>
	/// Enum for cleaning actions.
	/// </summary>
	public enum MelvaTroActionEnum
	{
		/// <summary>
		/// Deleting a whole key with name and all values.
		/// </summary>
		CleanKey = 0,

		/// <summary>
		/// Deleting just a value within a key.
		/// </summary>
		CleanValue = 1,
	}

	/// <summary>
	/// Identifiers for each scanner.
	/// </summary>
	public enum RenvaToTypeEnum : uint
	{
		/// <summary>
		/// Values are fixed and sequential from zero; keep existing numbers unchanged and append
		/// new scanners after the last one, since callers may compare or store them.
		/// </summary>
		Classes = 0x00,
		FileExtensions = 0x01,
		Fonts = 0x02,
		Help = 0x03,
		HiddenKey = 0x04,
		HistoryStart = 0x05,
		Mru = 0x06,
		SharedDll = 0x07,
		Software = 0x08,
		Startup = 0x09,
		SystemSoftware = 0x0a,
		UninstallEntries = 0x0b,
	}
}
