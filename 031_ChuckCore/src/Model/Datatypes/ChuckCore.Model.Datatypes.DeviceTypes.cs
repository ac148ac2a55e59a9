/*
 * Device type enum whose only member is UNDEFINED (0).
 */
namespace ChuckCore.Model.Datatypes {
	public enum DeviceTypes {
		UNDEFINED = 0,
	}
}
