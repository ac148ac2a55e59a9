/*
 * Action kinds numbered 0 to 4, from DO_NOTHING to CHANGE_REGISTRY_VALUES.
 */
namespace ChuckCore.Model.Enums {
	public enum Action {
		DO_NOTHING = 0, DELETE = 1, BACKUP = 2, REPLACE_REGEXES = 3, CHANGE_REGISTRY_VALUES = 4,
	} ;
}
