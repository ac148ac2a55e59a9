/*
 * Selects disks by drive letter, the system drive, or all disks.
 */
namespace ChuckCore.Model.Datatypes {
	public enum DiskNameType {
		LETTER,
		SYSTEM_DRIVE, 
		ALL_DISKS
	} ;
}
