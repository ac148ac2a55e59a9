/*
 * Runs the file-content replacement step for one group and sorts the group's states into its
 * success, failure or no-result groups by what the replacement action reports. ReplaceFileContents
 * announces the step, waits for the backup to finish, and runs one FileContentReplacementAction
 * over the whole group. While the action runs, its progress event is forwarded to the shared
 * mediator. It then moves a copy of the remaining states one by one, rebuilds the
 * ActionPerformer's state data structure and announces the end of the step.
 */
namespace ChuckCore.Perform.Performer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ChuckCore.Model;
    using ChuckCore.Model.Patterns;
    using ChuckCore.Perform.ActionSteps;

    /// <summary>
    /// Performs the replacing of file content
    /// </summary>
    public class ReplaceFileContentActionPerformer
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
        /// Initializes a new instance of the <see cref="ReplaceFileContentActionPerformer"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="mediator">mediator</param>
        /// <param name="cleanerStates">cleaner states</param>
        public ReplaceFileContentActionPerformer(CleanerNotificationsMediator mediator, ActionPerformer cleanerStates)
        {
            _cleanerNotificationMediator = mediator;
            _cleanerStates = cleanerStates;
        }

        /// <summary>
        /// Replaces the content of the files
        /// </summary>
        /// <param name="cGroup">group containing states for replacing the file content</param>
        public void ReplaceFileContents(ChuckCore.Model.Patterns.CGroup cGroup)
        {
            this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.REPLACING_FILE_CONTENTS);
            // The started event is sent before the backup wait, so listeners see the step begin
            // while the backup may still be running.
            this._cleanerNotificationMediator.WaitForBackupToBeFinished();

            // With no states, no action runs and no state moves, but the structure is still
            // rebuilt and the finished event still sent.
            if (cGroup.States != null)
            {
                FileContentReplacementAction action = new FileContentReplacementAction(cGroup);
                // The mediator handler is attached only for this call and detached in the finally
                // block, so repeated calls do not stack handlers on the action.
                action.ChangingFileContent +=
                    new FileContentReplacementAction.ChangingFileContentDelegate(
                    this._cleanerNotificationMediator.ChangingFileContent);
                try
                {
                    // If DoAction throws, the catch below logs it and no state of the group is
                    // moved.
                    action.DoAction();

                    CGroup moveToSuccess = cGroup.MoveToGroupAfterSuccess;
                    CGroup moveToFailure = cGroup.MoveToGroupAfterFailure;
                    CGroup moveToNoResult = cGroup.MoveToGroupAfterNoResult;

                    // sRawFileStates might get modified in the action, therefore create a copy for processing in the
                    // for each block
                    List<AbstractState> sRawFileStates = new List<AbstractState>();

                    // Making a copy of the processed List of all states that are left
                    sRawFileStates.AddRange(cGroup.States.GetCopyOfElements());

                        foreach (AbstractState fileState in sRawFileStates)
                        {
                            // On abort the remaining states are not moved and stay in cGroup.
                            if (this._cleanerNotificationMediator.Abort)
                            {
                                break;
                            }

                        // Later checks override earlier ones: a state in no list goes to failure,
                        // and one found in both the successful and unsuccessful lists ends in
                        // failure. Example: not changeable only gives no-result; not changeable
                        // and successful gives success.
                        CGroup destinationStateGroup = moveToFailure;
                        if (action.NotChangableStates.Contains(fileState))
                        {
                            destinationStateGroup = moveToNoResult;
                        }

                        if (action.SuccessfullyChangedFiles.Contains(fileState))
                        {
                            destinationStateGroup = moveToSuccess;
                        }

                        if (action.UnsuccessfullyChangedFiles.Contains(fileState))
                        {
                            destinationStateGroup = moveToFailure;
                        }

                        DiskDataState ds = fileState as DiskDataState;
                        if (ds != null)
                        {
                            // A disk state whose deletion was prevented is never sent to a group
                            // whose action is DELETE; it goes to the failure group instead.
                            if (ds.DeletePrevented && destinationStateGroup.GroupAction == Model.Enums.Action.DELETE)
                            {
                                destinationStateGroup = moveToFailure;
                            }
                        }

                        CGroup.MoveStateToNewGroup(fileState, cGroup, destinationStateGroup);
                    }
                }
                catch (Exception e)
                {
                    // An exception during the moves leaves the states not yet moved in cGroup.
                    this._cleanerNotificationMediator.Log.LogException(e);
                }
                finally
                {
                    action.ChangingFileContent -=
                        new FileContentReplacementAction.ChangingFileContentDelegate(
                        this._cleanerNotificationMediator.ChangingFileContent);
                }
            }

            this._cleanerStates.CreateStatesDatastructure();

            this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.REPLACING_FILE_CONTENTS);
        }
        }
}
