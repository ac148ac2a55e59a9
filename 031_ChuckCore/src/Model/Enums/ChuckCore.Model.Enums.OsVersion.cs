/*
 * Windows versions with 32- and 64-bit variants; IGNORE is 6.
 */
namespace ChuckCore.Model.Enums {
	public enum OsVersion {
		WINDOWS_XP = 0,
		WINDOWS_XP_64 = 1,
		WINDOWS_VISTA = 2,
		WINDOWS_VISTA_64 = 3,
		WINDOWS_7 = 4,
		WINDOWS_7_64 = 5,
		IGNORE = 6
	}
}
