/*
 * Deletes the file and directory states of one group and moves each state to the group's success
 * or failure group by the result of its Delete call. DeleteAllStatesInGroup waits for the backup
 * to finish, then maps every non-URI file state and directory state to its name. It deletes URI
 * file states first, then non-URI file states (normally or with the shredder), then directories
 * ordered by path length. After each state, UpdateStateDeletedEvent consumes that state's name
 * from the map and reports progress with a running entry count through the mediator. The map and
 * the running count are shared between the two methods for one call. Finally it announces the end
 * of the step and has the ActionPerformer rebuild its state data structure.
 */
namespace ChuckCore.Perform.Performer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using ChuckCore.ErrorHandling;
    using ChuckCore.Model;
    using ChuckCore.Model.Enums;
    using ChuckCore.Model.Interfaces;
    using ChuckCore.Model.Patterns;

    using Shredder;

    /// <summary>
    /// Class to perform delete actions
    /// </summary>
    public class DeleteActionPerformer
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
        /// Instance lock held for a whole DeleteAllStatesInGroup call, so two calls on the same
        /// performer never run at once and never share _tracesDeletedOffset or a half-filled
        /// progress map.
        /// </summary>
        private readonly object _syncLockDelete = new object();

        /// <summary>
        /// Tracks the events offset per state
        /// </summary>
        private long _tracesDeletedOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteActionPerformer"/> class. 
        /// Constructor
        /// </summary>
        /// <param name="mediator">mediator</param>
        /// <param name="cleanerStates">cleaner states</param>
        public DeleteActionPerformer(CleanerNotificationsMediator mediator, ActionPerformer cleanerStates)
        {
            _cleanerNotificationMediator = mediator;
            _cleanerStates = cleanerStates;
        }

        /// <summary>
        /// Deletes all states in a group
        /// </summary>
        /// <param name="synclock">lock</param>
        /// <param name="cGroup">group containing states for the deletion process</param>
        /// <param name="deleteMethod">specification of delete methods to use</param>
        public void DeleteAllStatesInGroup(object synclock, CGroup cGroup, global::Shredder.Shredder.DeleteMethods deleteMethod)
        {
            lock (_syncLockDelete)
            {
                // The entry offset is a running total for one call; resetting it here makes each
                // call's progress events start counting from zero.
                _tracesDeletedOffset = 0;
                // Deletion only starts once the backup reports it has finished, and this wait
                // happens while the lock is held.
                this._cleanerNotificationMediator.WaitForBackupToBeFinished();
                try
                {
                    this._cleanerNotificationMediator.InvokeActionStarted(ActionStep.DELETING_FILES);
                    CGroup moveToSuccess = cGroup.MoveToGroupAfterSuccess;
                    CGroup moveToFailure = cGroup.MoveToGroupAfterFailure;

                    List<FileState> fileStates = cGroup.States.GetListOfType<FileState>();
                    List<DirectoryState> dirStates = cGroup.States.GetListOfType<DirectoryState>();
                    List<FileContentState> fileContentStates = cGroup.States.GetListOfType<FileContentState>();
                    // File states whose pattern Id also appears on a file content state of the
                    // group are left out of every delete loop below, so they stay in cGroup.
                    List<FileState> fileStatesNoContentChange =
                        fileStates.Where(element => !fileContentStates.Any(e => e.Pattern.Id == element.Pattern.Id))
                            .ToList();

                        // Maps a state name to every distinct state with that name; its key count
                        // is the denominator for progress, and keys are removed one by one as
                        // names are processed.
                        IDictionary<string, IList<IDeletableState>> pathToStatesMapping =
                            new Dictionary<string, IList<IDeletableState>>();
                        IEnumerable<FileState> uriFileStates =
                            fileStatesNoContentChange.Where(element => element.IsUriState);
                        IEnumerable<FileState> nonUriFileStates =
                            fileStatesNoContentChange.Where(element => !element.IsUriState);

                    // Only non-URI file states and directories go into the map; URI file states
                    // are counted separately below.
                    foreach (IDeletableState deletableFileState in nonUriFileStates)
                    {
                        if (_cleanerNotificationMediator.Abort)
                        {
                            break;
                        }

                        string filepath = deletableFileState.GetName();
                        // Two states with the same name share one key, so they count as one step
                        // of progress; Contains keeps the same state from being listed twice.
                        if (pathToStatesMapping.ContainsKey(filepath))
                        {
                            IList<IDeletableState> stateList = pathToStatesMapping[filepath];
                            if (!stateList.Contains(deletableFileState))
                            {
                                stateList.Add(deletableFileState);
                            }
                        }
                        else
                        {
                            IList<IDeletableState> stateList = new List<IDeletableState> { deletableFileState };
                            pathToStatesMapping.Add(filepath, stateList);
                        }
                    }

                    // The directory array is kept so the delete loop below can sort the same set
                    // of directory states.
                    DirectoryState[] dirTempStates = dirStates.ToArray();

                    foreach (IDeletableState deletableFileState in dirTempStates)
                    {
                        if (_cleanerNotificationMediator.Abort)
                        {
                            break;
                        }

                        string filepath = deletableFileState.GetName();
                        if (pathToStatesMapping.ContainsKey(filepath))
                        {
                            IList<IDeletableState> stateList = pathToStatesMapping[filepath];
                            if (!stateList.Contains(deletableFileState))
                            {
                                stateList.Add(deletableFileState);
                            }
                        }
                        else
                        {
                            IList<IDeletableState> stateList = new List<IDeletableState> { deletableFileState };
                            pathToStatesMapping.Add(filepath, stateList);
                        }
                    }

                    // Total progress steps are the distinct names plus the URI states. Example:
                    // three distinct names and one URI state give 4.
                    int statesToBeDeletedCount = pathToStatesMapping.Keys.Count + uriFileStates.Count();

                        // URI file states are always removed with plain Delete, whatever
                        // deleteMethod says.
                        foreach (IDeletableState deletableState in uriFileStates)
                        {
                            if (_cleanerNotificationMediator.Abort)
                            {
                                break;
                            }

                            try
                            {
                                var result = deletableState.Delete();
                                CGroup.MoveStateToNewGroup(
                                    deletableState,
                                    cGroup,
                                    result ? moveToSuccess : moveToFailure);
                            }
                            catch (DeletePreventedException dPex)
                            {
                                // A prevented delete is raised as a thread exception and the state
                                // is not moved, so it stays in cGroup; the finally block still
                                // reports progress.
                                var eventArgs = new ThreadExceptionEventArgs(dPex);
                                this._cleanerNotificationMediator.InvokeThreadException(eventArgs);
                                continue;
                            }
                            catch (Exception ex)
                            {
                                // Any other failure is only logged and the state also stays in
                                // cGroup rather than going to the failure group.
                                _cleanerNotificationMediator.Log.LogException(ex);
                                continue;
                            }
                            finally
                            {
                                // Runs on success and on every caught exception, so progress
                                // advances even for states that could not be deleted.
                                UpdateStateDeletedEvent(
                                    pathToStatesMapping,
                                    deletableState,
                                    statesToBeDeletedCount,
                                    deletableState.GetName());
                            }
                        }

                        foreach (IDeletableState deletableState in nonUriFileStates)
                        {
                            if (_cleanerNotificationMediator.Abort)
                            {
                                break;
                            }

                            try
                            {
                                bool result;
                                // With NORMAL only Delete runs; any other method tries the
                                // shredder first under the caller's synclock, and a false result
                                // falls back to plain Delete, so a state goes to the failure group
                                // only when both attempts return false.
                                if (deleteMethod == global::Shredder.Shredder.DeleteMethods.NORMAL)
                                {
                                    result = deletableState.Delete();
                                }
                                else
                                {
                                    result = deletableState.DeleteWithShredder(deleteMethod, synclock);
                                    if (!result)
                                    {
                                        result = deletableState.Delete();
                                    }
                                }

                                CGroup.MoveStateToNewGroup(
                                    deletableState,
                                    cGroup,
                                    result ? moveToSuccess : moveToFailure);
                            }
                            catch (DeletePreventedException dPex)
                            {
                                var eventArgs = new ThreadExceptionEventArgs(dPex);
                                this._cleanerNotificationMediator.InvokeThreadException(eventArgs);
                                continue;
                            }
                            catch (Exception ex)
                            {
                                _cleanerNotificationMediator.Log.LogException(ex);
                                continue;
                            }
                            finally
                            {
                                UpdateStateDeletedEvent(
                                    pathToStatesMapping,
                                    deletableState,
                                    statesToBeDeletedCount,
                                    deletableState.GetName());
                            }
                        }

                        // Directories have to be sorted, so the subdir will be deleted before the main dir.
                        foreach (IDeletableState deletableState in
                            DirectoryState.GetListSortedByPathLength(dirTempStates))
                        {
                            // Directories run last, after all files, in the order returned by
                            // GetListSortedByPathLength.
                            if (_cleanerNotificationMediator.Abort)
                            {
                                break;
                            }

                            try
                            {
                                var result = deletableState.Delete();
                                CGroup.MoveStateToNewGroup(
                                    deletableState,
                                    cGroup,
                                    result ? moveToSuccess : moveToFailure);
                            }
                            catch (DeletePreventedException dPex)
                            {
                                var eventArgs = new ThreadExceptionEventArgs(dPex);
                                this._cleanerNotificationMediator.InvokeThreadException(eventArgs);
                                continue;
                            }
                            catch (Exception ex)
                            {
                                this._cleanerNotificationMediator.Log.LogException(ex);
                                continue;
                            }
                            finally
                            {
                                UpdateStateDeletedEvent(
                                    pathToStatesMapping,
                                    deletableState,
                                    statesToBeDeletedCount,
                                    deletableState.GetName());
                            }
                    }
                }
                catch (DeletePreventedException dPex)
                {
                    // A DeletePreventedException escaping the loops, such as one from setup, is
                    // handed to the fatal handler instead of being raised as a thread exception.
                    _cleanerNotificationMediator.Log.HandleFatalException(dPex);
                }
                catch (Exception ex)
                {
                        // Any other exception outside the per-state handlers stops the remaining
                        // deletions and is passed to listeners as a thread exception.
                        var eventArgs = new ThreadExceptionEventArgs(ex);
                        this._cleanerNotificationMediator.InvokeThreadException(eventArgs);
                    }
                    finally
                    {
                        // Runs even after an abort or an exception, so listeners always get the
                        // finished event and the states structure is always rebuilt; here the
                        // event comes before the rebuild.
                        this._cleanerNotificationMediator.InvokeActionFinished(ActionStep.DELETING_FILES);
                        this._cleanerStates.CreateStatesDatastructure();
                    }
                }
            }

        /// <summary>
        /// Updates the state delete event
        /// </summary>
        /// <param name="pathToStatesMapping">All state paths mapping to states</param>
        /// <param name="deletableState">state to delete</param>
        /// <param name="statesToBeDeletedCount">state to be deleted count.</param>
        /// <param name="fullName">fullname of the state to be deleted</param>
        private void UpdateStateDeletedEvent(IDictionary<string, IList<IDeletableState>> pathToStatesMapping, IDeletableState deletableState, int statesToBeDeletedCount, string fullName)
        {
            // A name that is not a key does nothing: its states were already reported under an
            // earlier state with the same name, or it is a URI state whose name matches no file or
            // directory.
            if (pathToStatesMapping.ContainsKey(fullName))
            {
                IList<IDeletableState> states = pathToStatesMapping[fullName];
                // The key is removed before the loop, so the remaining key count already counts
                // this name as processed.
                pathToStatesMapping.Remove(fullName);

                foreach (IDeletableState state in states)
                {
                    // Despite its name this holds the number of steps done. Example: total 4 with
                    // 3 keys, after the first key is removed 2 remain, so 4 - 2 = 2 and percentage
                    // is 2 * 100 / 4 = 50.
                    int statesLeftToProcess = statesToBeDeletedCount - pathToStatesMapping.Keys.Count;
                    ICountableEntriesState entriesState = state as ICountableEntriesState;
                    if (entriesState != null)
                    {
                        // Only states that implement ICountableEntriesState add to the offset,
                        // which keeps growing across every state of this call.
                        _tracesDeletedOffset += entriesState.NumberOfCountableEntries;
                    }

                    int percentage;
                    if (statesToBeDeletedCount > 0)
                    {
                        // Integer division rounds down. Every state under one name gets the same
                        // percentage, while the offset is increased per state.
                        percentage = statesLeftToProcess == 0
                                 ? 0
                                 : (statesLeftToProcess * 100) / statesToBeDeletedCount;
                    }
                    else
                    {
                        percentage = 100;
                    }

                    // Percentage stays between 0 and 100 because the steps done never exceed the
                    // total, so the byte cast does not wrap.
                    var eArgs = new TracesDeletedEventArgs(state, (byte)percentage, _tracesDeletedOffset);
                    this._cleanerNotificationMediator.InvokeDeletingData(eArgs);
                }
            }
        }
        }
}
