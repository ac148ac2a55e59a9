/*
 * Represents a registry key, or a single value under it, found by a registry pattern. A state
 * holds a value when a value object is given; with none it stands for the whole key. The entry
 * count is computed once at construction from the key's subkey and value names. ToString formats
 * the key, value name and data for display.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Perform;

namespace ChuckCore.Model
{
    /// <summary>
    /// Describes the state (generated result) of cleaning registry key by ChuckChrome
    /// </summary>
    public class RegistryKeyState : AbstractState, ICountableEntriesState
    {
        #region Properties
        public long NumberOfCountableEntries
        {
            get { return this._numberOfTraces; }
        }

        /// <summary>
        /// Protect registry key pattern that produced this state
        /// </summary>
        public CRegistryPattern RegistryKeyPattern
        {
            get { return this._pattern; }
        }
        public RegistryKey Key
        {
            get { return this._key; }
        }
        /// <summary>
        /// An empty name is reported as null, the same as no name.
        /// </summary>
        public string ValueName { get { return string.IsNullOrEmpty(this._registryValueName) ? null : this._registryValueName; } }
        public object Value { get { return this._registryValueObject; } }
        /// <summary>
        /// Decided only by the value object: a name with a null object still counts as a key-only
        /// state.
        /// </summary>
        public bool IsOnlyRegistryKey { get { return this._registryValueObject == null; } }
        public bool IsRegistryValue { get { return !this.IsOnlyRegistryKey; } }
        #endregion

        #region Lifecycle
        public RegistryKeyState(RegistryKey key, CRegistryPattern registryKeyPattern, Object registryValueObject = null, String registryValueName = null)
        {
            this._key = key;
            this._registryValueName = registryValueName;
            this._registryValueObject = registryValueObject;

            this._pattern = registryKeyPattern;

            // Counted once here; later changes to the key do not update NumberOfCountableEntries.
            this.CalculateNumberOfTraces();
        }

        private void CalculateNumberOfTraces()
        {
            try
            {
                if (this._registryValueObject != null) 
                {
                    this._numberOfTraces = 1;
                } 
                else 
                {
                    // The key itself plus its direct subkeys and values: 2 subkeys and 3 values
                    // give 6. Deeper levels are not counted.
                    this._numberOfTraces = this._key.GetSubKeyNames().Count() + this._key.GetValueNames().Count() + 1;
                }
            }
            catch (Exception e)
            {
                ActionPerformer.Log.LogInfo("Can't calculate number of traces for reg key:", e);
                // Any failure reading the key falls back to counting it as one entry.
                this._numberOfTraces = 1;
            }
        }
        #endregion

        #region States
        public override string ToString()
        {
            // Example: key HKEY_CURRENT_USER\Software\Example with value Name holding 5 gives
            // HKEY_CURRENT_USER\Software\Example|Name (5); with data but no name the text ends
            // |(default) (5).
            string value = this._key.Name;
            if (!String.IsNullOrEmpty(this._registryValueName))
            {
                value += "|" + this._registryValueName;
            }
            if (this._registryValueObject != null)
            {
                if (String.IsNullOrEmpty(this._registryValueName))
                {
                    value += "|(default)";
                }
                value += " (" + this._registryValueObject + ")";
            }
            
            return value;
        }
        #endregion

        #region Private members
        private readonly RegistryKey _key;
        private readonly String _registryValueName;
        private readonly Object _registryValueObject;
        private readonly CRegistryPattern _pattern;

        private int _numberOfTraces;
        #endregion

        #region Abstract member implementations
        public override CPattern Pattern
        {
            get { return this.RegistryKeyPattern; }
        }

        public override string GetSimpleName()
        {
            // RegistryKey.ToString gives the key's full name, the same text ToString above starts
            // from.
            return this._key.ToString();
        }

        public override bool IsBlacklisted(System.Collections.Generic.IDictionary<long, bool> ignoredPatternIds)
        {
            // The pattern must not be null here.
            return this.RegistryKeyPattern.IsBlacklisted(ignoredPatternIds);
        }
        #endregion
    }
}
