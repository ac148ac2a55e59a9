/*
 * Decides whether a single RegistryDataState should be created for one data pattern, using
 * registry key states found earlier and the list of every state found so far. The pattern must
 * match the key data, all of its required state ids must be present, and none of its inverse ids
 * may be present. Key states belong to the pattern when their pattern id equals the pattern's
 * parent registry pattern id. All three checks are evaluated before the result is combined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using Microsoft.Win32;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;

namespace ChuckCore.Perform.StateFactories
{   
    internal class RegistryDataStateFactory : StateFactory<CRegistryDataPattern, RegistryDataState>
    {
        #region fields
        
        private readonly List<RegistryKeyState> _registryKeyStates;

        private readonly CRegistryDataPattern _cRegistryDataPattern;

        /// <summary>
        /// Matched by pattern id against the required and inverse id lists.
        /// </summary>
        private List<AbstractState> _allExistingStates;

        #endregion

        public RegistryDataStateFactory(CRegistryDataPattern pattern, List<RegistryKeyState> registryKeyStates, List<AbstractState> allExistingStates) : base(pattern)
        {
            _cRegistryDataPattern = pattern;
            _registryKeyStates = registryKeyStates;
            _allExistingStates = allExistingStates;
        }

        internal override void ExecuteScanForPattern()
        {
            bool patternExists = CheckIfPatternExists();

            bool neededStatesExist = CheckNeededStatesDoExist();

            bool permittedStatesExist = CheckPermittedStatesDoExist();
            
            if (patternExists && neededStatesExist && !permittedStatesExist)
            {
                CreateRegistryDataState();
            }
        }

        private bool CheckNeededStatesDoExist()
        {
            // True for a null or empty list, otherwise only if every id is some existing state's
            // pattern id: required {3, 5} with existing ids {3} gives false.
            return _cRegistryDataPattern.ReqiredStateIdsBeforeExecuting == null ||
                   _cRegistryDataPattern.ReqiredStateIdsBeforeExecuting.Count == 0 ||
                   _cRegistryDataPattern.ReqiredStateIdsBeforeExecuting.All(id => _allExistingStates.Any(st => st.Pattern.Id == id));
        }

        private bool CheckPermittedStatesDoExist()
        {
            // True only if at least one inverse id belongs to an existing state; null or empty
            // lists never block.
            return _cRegistryDataPattern.ReqiredStateIdsInverseBeforeExecuting != null &&
                   _cRegistryDataPattern.ReqiredStateIdsInverseBeforeExecuting.Count > 0 &&
                   _cRegistryDataPattern.ReqiredStateIdsInverseBeforeExecuting.Any(id => _allExistingStates.Any(st => st.Pattern.Id == id));
        }

        private bool CheckIfPatternExists()
        {
            bool registryKeyExists = CheckIfRegistryKeyPatternExists();

            // A missing key counts as a match when the pattern may create it, whatever
            // InvertSearch says.
            if (!registryKeyExists && _cRegistryDataPattern.CreateKeyIfItDoesntExist)
            {
                return true;
            }

            if (_cRegistryDataPattern.InvertSearch)
            {
                if (!registryKeyExists)
                {
                    return true;
                }
                // Inverted, the pattern matches if any matching key fails the data check. Given
                // two key states holding "1" and "0" with expected data "1", the normal search
                // fails but the inverted search succeeds.
                return !RegistryValueHasCorrectData();
            }

            return registryKeyExists && RegistryValueHasCorrectData();
        }

        private bool CheckIfRegistryKeyPatternExists()
        {
            long parentRegistryPatternId = _cRegistryDataPattern.ParentRegistryPatternId;

            return
                _registryKeyStates.Any(e => e.Pattern.Id == parentRegistryPatternId);
        }

        /// <summary>
        /// True only when every key state under the parent pattern holds the expected data; with no
        /// such key state it returns true.
        /// </summary>
        private bool RegistryValueHasCorrectData()
        {
            long parentRegistryPatternId = _cRegistryDataPattern.ParentRegistryPatternId;

            var registryKeyStates = _registryKeyStates.Where(element => element.Pattern.Id == parentRegistryPatternId);
            foreach (RegistryKeyState registryKeyState in registryKeyStates)
            {
                object registryValue = registryKeyState.Value;

                if (!RegistryValueHasCorrectData(registryValue, _cRegistryDataPattern.DataType, _cRegistryDataPattern.DataToBeCheckedFor))
                {
                    return false;
                }
            }
            return true;
        }

        private bool RegistryValueHasCorrectData(object registryValue, RegistryValueKind dataType, string dataToBeCheckedFor)
        {
            // A missing value counts as correct only when no data is expected, null or empty.
            if (registryValue == null && string.IsNullOrEmpty(dataToBeCheckedFor))
            {
                return true;
            }
            switch (dataType)
            {
                case RegistryValueKind.Binary:
                    throw new NotImplementedException();

                case RegistryValueKind.DWord:
                    if (registryValue != null)
                    {
                        // The value's text and the expected text are compared after trimming and
                        // case sensitively: DWord 1 gives "1", which matches " 1 ".
                        string stringValue = registryValue.ToString().Trim();
                        return dataToBeCheckedFor != null && dataToBeCheckedFor.Trim().Equals(stringValue);
                    }
                    return false;

                case RegistryValueKind.ExpandString:
                    throw new NotImplementedException();

                case RegistryValueKind.MultiString:
                    throw new NotImplementedException();

                case RegistryValueKind.None:
                    throw new NotImplementedException();

                case RegistryValueKind.QWord:
                    throw new NotImplementedException();

                case RegistryValueKind.String:
                    if (registryValue != null)
                    {
                        string stringValue = registryValue.ToString().Trim();
                        return dataToBeCheckedFor != null && dataToBeCheckedFor.Trim().Equals(stringValue);
                    }
                    return false;

                case RegistryValueKind.Unknown:
                    throw new NotImplementedException();

                default:
                    throw new NotImplementedException();
            }
        }

        #region private helper methods

        private void CreateRegistryDataState()
        {
            RegistryDataState registryDataState = new RegistryDataState(_cRegistryDataPattern);
            AddState(registryDataState);
        }

        #endregion
    }
}
