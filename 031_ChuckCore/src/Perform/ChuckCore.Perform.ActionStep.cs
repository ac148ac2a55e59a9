/*
 * Numbers each phase of a run, from drive and registry scans to backup, deletion and content
 * replacement; COMPLETE_PROCESS is 0.
 */
namespace ChuckCore.Perform {
	public enum ActionStep {
		COMPLETE_PROCESS = 0,
		SCANNING_FOR_DRIVES = 1,
		SCANNING_FOR_DIRECTORIES = 2,
		SCANNING_FOR_FILES = 3,
		READING_DISK_INFORMATION = 4,
		SCANNING_FOR_SYSTEM_INFOS = 5,
		CREATING_BACKUP = 6,
		DELETING_FILES = 7,
		SCANNING_FOR_REGISTRY_KEYS = 8,
		SCANNING_FOR_FILE_CONTENT = 9,
		REPLACING_FILE_CONTENTS = 10,
		SCANNING_FOR_REGISTRY_DATA = 11,
		CHANGING_REGISTRY_VALUES= 12,
        INITIALIZE=13
	} ;

	/// <summary>
	/// Callback that receives the newly entered phase.
	/// </summary>
	public delegate void ActionStepChanged(ActionStep actionStepType);

}
