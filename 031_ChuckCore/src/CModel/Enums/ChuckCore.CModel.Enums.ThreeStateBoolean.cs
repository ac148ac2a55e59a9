/*
 * Boolean with a third UNDEFINED state; TRUE is 0, not 1.
 */
namespace ChuckCore.CModel.Enums {
	public enum ThreeStateBoolean {
		TRUE = 0, FALSE = 1, UNDEFINED = 2
	} ;
}
