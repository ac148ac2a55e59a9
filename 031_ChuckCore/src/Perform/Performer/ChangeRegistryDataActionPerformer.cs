/*
 * Runs the registry-data change step for one group and sorts its registry data states into the
 * group's follow-up groups by outcome. ChangeRegistryData announces the step through the shared
 * mediator and tries each registry data state in turn. It moves each state to the success or
 * failure group only after the loop has ended. It then has the ActionPerformer rebuild its state
 * data structure before announcing that the step is finished.
 */
namespace ChuckCore.Perform.Performer
{
    using System;
    using System.Collections.Generic;

    using ChuckCore.Model;
    using ChuckCore.Model.Enums;
    using ChuckCore.Model.Patterns;
    using ChuckCore.Perform.ActionSteps;

    /// <summary>
    /// Class to change registry data
    /// </summary>
    public class ChangeRegistryDataActionPerformer
    {
        /// <summary>
        /// Cleaner notification class
        /// </summary>
        private CleanerNotificationsMediator _cleanerNotificationMediator;

        /// <summary>
        /// Cleaner states
        /// </summary>
        private ActionPerformer _cleanerStates;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeRegistryDataActionPerformer"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="mediator">mediator</param>
        /// <param name="cleanerStates">cleaner states</param>
        public ChangeRegistryDataActionPerformer(CleanerNotificationsMediator mediator, ActionPerformer cleanerStates)
        {
            _cleanerNotificationMediator = mediator;
            _cleanerStates = cleanerStates;
        }

        /// <summary>
        /// Changes the content of the registry data
        /// </summary>
        /// <param name="cGroup">group containing states for replacing the file content</param>
        public void ChangeRegistryData(CGroup cGroup)
        {
            this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.CHANGING_REGISTRY_VALUES);

            CGroup moveToSuccess = cGroup.MoveToGroupAfterSuccess;
            CGroup moveToFailure = cGroup.MoveToGroupAfterFailure;
            CGroup moveToNoResult = cGroup.MoveToGroupAfterNoResult;

            List<RegistryDataState> success = new List<RegistryDataState>();
            List<RegistryDataState> failure = new List<RegistryDataState>();
            List<RegistryDataState> noResult = new List<RegistryDataState>();
            // The full list of registry key states in the group is passed to every action together
            // with the single data state being changed.
            List<RegistryDataState> regDataStates = cGroup.States.GetListOfType<RegistryDataState>();
            List<RegistryKeyState> regKeyStates = cGroup.States.GetListOfType<RegistryKeyState>();

            foreach (RegistryDataState registryDataState in regDataStates)
            {
                // On abort the loop stops, and states not yet tried are in neither list, so they
                // stay in cGroup.
                if (_cleanerNotificationMediator.Abort)
                {
                    break;
                }

                try
                    {
                        // A state counts as a success only when DoAction returns without throwing;
                        // any exception is logged and the state goes to the failure list, and the
                        // loop then goes on with the next state.
                        ChangeRegistryDataAction act = new ChangeRegistryDataAction(
                                                             registryDataState,
                                                             regKeyStates);
                        ((IActionStep)act).DoAction();
                        success.Add(registryDataState);
                    }
                catch (Exception ex)
                {
                    this._cleanerNotificationMediator.Log.LogException(ex);
                    failure.Add(registryDataState);
                }
                }

            // States are moved only after every state has been tried, so cGroup is not changed
            // while its registry data states are being walked.
            foreach (RegistryDataState registryDataState in success)
            {
                CGroup.MoveStateToNewGroup(registryDataState, cGroup, moveToSuccess);
            }

            foreach (RegistryDataState registryDataState in failure)
            {
                CGroup.MoveStateToNewGroup(registryDataState, cGroup, moveToFailure);
            }

            foreach (RegistryDataState registryDataState in noResult)
            {
                CGroup.MoveStateToNewGroup(registryDataState, cGroup, moveToNoResult);
            }

            // The states data structure is rebuilt after all moves and before the finished
            // notification, so anything reacting to the finished event sees the new grouping.
            this._cleanerStates.CreateStatesDatastructure();
            this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.CHANGING_REGISTRY_VALUES);
            }
    }
}
