/*
 * Pattern kinds numbered 0 to 9, from COMPUTER down to registry data.
 */
namespace ChuckCore.Model.Enums {
	public enum PatternType {
		COMPUTER = 0,
		UNKNOWN = 1,
		CATEGORY = 2,
		DISK = 3,
		DIRECTORY = 4,
		FILE = 5,
		GROUP = 6,
		REGISTRY_VALUE = 7,
		FILE_CONTENT = 8,
		REGISTRY_DATA = 9,
	}
}
