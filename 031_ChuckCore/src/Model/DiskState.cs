/*
 * Represents a logical volume: its drive letter, device types, writability and disk pattern, plus
 * its own list of the files and directories found on it. Only the four-argument constructor fills
 * those fields; the other two leave them at their defaults, and only the ComputerState one
 * registers with the computer. DiskDataState children arrive through the DiskDataState
 * constructor.
 */
using System;
using System.Collections.Generic;
using ChuckCore.Collections;
using ChuckCore.CModel.Enums;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Interfaces;
using ChuckCore.Model.Patterns;
using ChuckCore.Patterns;

namespace ChuckCore.Model
{
    /// <summary>
    /// Logical disk - volume
    /// </summary>
    public class DiskState : AbstractState, IHasChildStates<DiskDataState>
    {
        private readonly Char _driveLetter;
        private readonly List<DeviceTypes> _deviceTypes;
        private readonly ThreeStateBoolean _writable;
        private readonly CDiskPattern _diskPattern;

        #region Properties
        public CDiskPattern DiskPattern{get { return this._diskPattern; }}
        public Char DriveLetter { get { return this._driveLetter; } }
        public List<DeviceTypes> DeviceTypes { get { return this._deviceTypes; } }
        public ThreeStateBoolean Writable { get { return this._writable; } }
        #endregion

        #region Constructor
        public DiskState(ComputerState computer)
            : base(computer)
        { }

        public DiskState()
        { }

        public DiskState(Char driveLetter, List<DeviceTypes> deviceTypes, ThreeStateBoolean writable, CDiskPattern diskPattern)
        {
            this._driveLetter = driveLetter;
            this._deviceTypes = deviceTypes;
            this._writable = writable;
            this._diskPattern = diskPattern;
        }
        #endregion

        /// <summary>
        /// Separate from the base collection: passing a DiskDataState picks the overload below,
        /// while a state typed only as AbstractState goes to the inherited AddChildState and its
        /// list.
        /// </summary>
        private readonly ICollection<DiskDataState> _childStates = new StateCollection<DiskDataState>();

        public void AddChildState(DiskDataState state)
        {
            this._childStates.Add(state);
        }

        public void RemoveChildState(DiskDataState state)
        {
            this._childStates.Remove(state);
        }

        public override CPattern Pattern
        {
            get { return DiskPattern; }
        }

        public void ClearChildStates()
        {
            this._childStates.Clear();
        }

        public override string GetSimpleName()
        {
            // Letter c gives C:; a disk built without a letter yields the '\0' character followed
            // by a colon.
            return DriveLetter.ToString().ToUpper() + ":";
        }
    }
}
