using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ChuckCore.Model;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Patterns;
using Microsoft.Win32;

namespace ChuckCore.Perform.ActionSteps
{
    /// <summary>
    /// Carries out a registry data state's action on the values its parent key pattern found: DELETE
    /// removes them, CHANGE_REGISTRY_VALUES sets them to DataToBeSet as DataType. With no value found
    /// and CreateKeyIfItDoesntExist, the key and the pattern's value are created and set. Failures throw.
    /// </summary>
    internal class ChangeRegistryDataAction : IActionStep
    {
        private readonly RegistryDataState _state;
        private readonly List<RegistryKeyState> _keyStates;

        public ChangeRegistryDataAction(RegistryDataState state, List<RegistryKeyState> keyStates)
        {
            _state = state;
            _keyStates = keyStates;
        }

        void IActionStep.DoAction()
        {
            CRegistryDataPattern pattern = _state.RegistryDataPattern;
            CRegistryPattern keyPattern = pattern.ParentRegistryKey;
            List<RegistryKeyState> found = _keyStates.Where(keyState => keyState.Pattern.Id == pattern.ParentRegistryPatternId).ToList();
            if (found.Count == 0 && pattern.CreateKeyIfItDoesntExist && pattern.ActionWhenToPeroform == Model.Enums.Action.CHANGE_REGISTRY_VALUES)
            {
                using (RegistryKey key = keyPattern.RegistryKeyRegex.GetKey(true, true))
                    Change(key, keyPattern.RegistryValueName, pattern);
                return;
            }
            foreach (RegistryKeyState keyState in found)
            {
                using (RegistryKey key = OpenWritable(keyState.Key.Name))
                    Change(key, keyState.ValueName ?? keyPattern.RegistryValueName, pattern);
            }
        }

        private static void Change(RegistryKey key, string valueName, CRegistryDataPattern pattern)
        {
            if (key == null)
                throw new InvalidOperationException("Registry key not found for " + pattern.Name);
            switch (pattern.ActionWhenToPeroform)
            {
                case Model.Enums.Action.DELETE:
                    key.DeleteValue(valueName, false);
                    break;
                case Model.Enums.Action.CHANGE_REGISTRY_VALUES:
                    key.SetValue(valueName, ToData(pattern.DataToBeSet, pattern.DataType), pattern.DataType);
                    break;
                default:
                    throw new NotSupportedException("No registry change for action " + pattern.ActionWhenToPeroform);
            }
        }

        private static object ToData(string data, RegistryValueKind kind)
        {
            switch (kind)
            {
                case RegistryValueKind.DWord: return int.Parse(data, CultureInfo.InvariantCulture);
                case RegistryValueKind.QWord: return long.Parse(data, CultureInfo.InvariantCulture);
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString: return data;
                default: throw new NotSupportedException("Registry values of kind " + kind + " are not set");
            }
        }

        /// <summary>Opens a key by its full name, such as "HKEY_CURRENT_USER\Software\X", for writing.</summary>
        private static RegistryKey OpenWritable(string fullName)
        {
            foreach (RegistryHiveTypes hive in RegistryHives.AllRegistryHiveTypes)
            {
                RegistryKey baseKey = RegistryHives.GetBaseKey(hive);
                if (fullName.StartsWith(baseKey.Name + "\\", StringComparison.OrdinalIgnoreCase))
                    return baseKey.OpenSubKey(fullName.Substring(baseKey.Name.Length + 1), true);
            }
            return null;
        }
    }
}
