/*
 * One step of work, run through its parameterless DoAction.
 */
namespace ChuckCore.Perform.ActionSteps {
	internal interface IActionStep {
		void DoAction();
	}
}
