/*
 * Gathers the states found by a scan into lookups by pattern and by group, stamped with the time
 * of construction. The constructor rejects null inputs, files each directory, file and
 * registry-key state under its pattern, and then records every group that has a state list,
 * sharing that list instead of copying it. The query methods all read through Groups, so only
 * groups with non-null States take part. Each query either merges one state type over all groups
 * when no name is given, or uses the first group whose name matches exactly and returns an empty
 * list for an unknown name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChuckCore.Collections;
using ChuckCore.Model.Patterns;
using ChuckCore.Patterns;

namespace ChuckCore.Model.Results
{
    public class WgoResults
    {
        string _name;
        readonly DateTime _informationCreationTime;

        /// <summary>
        /// Each read builds a new list of the group keys, so changes made to it never reach
        /// _groupStateMapping.
        /// </summary>
        public IEnumerable<CGroup> Groups
        {
            get
            {
                SynchronizedList<CGroup> list = new SynchronizedList<CGroup>();
                list.AddRange(_groupStateMapping.Keys.ToList());
                return list;
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public DateTime CreationTime
        {
            get { return _informationCreationTime; }
        }

        /// <summary>
        /// Both maps are filled only in the constructor. The group map holds each group's own
        /// States object, so states added to a group later also show up here.
        /// </summary>
        readonly Dictionary<CGroup, IList<AbstractState>> _groupStateMapping = new Dictionary<CGroup, IList<AbstractState>>();
        readonly Dictionary<CPattern, IList<AbstractState>> _patternStateMapping = new Dictionary<CPattern, IList<AbstractState>>();

        public WgoResults(IEnumerable<CGroup> groups, List<DiskState> diskStates, IEnumerable<DirectoryState> directoryStates, IEnumerable<FileState> fileStates, IEnumerable<RegistryKeyState> registryKeyStates, GroupPatternMapping groupPatternMapping)
        {
            _informationCreationTime = DateTime.Now;

            if (groups == null)
                throw new ArgumentNullException("groups", "Parameter is null!");
            if (directoryStates == null)
                throw new ArgumentNullException("directoryStates", "Parameter is null!");
            if (fileStates == null)
                throw new ArgumentNullException("fileStates", "Parameter is null!");
            if (registryKeyStates == null)
                throw new ArgumentNullException("registryKeyStates", "Parameter is null!");
            if (groupPatternMapping == null)
                throw new ArgumentNullException("groupPatternMapping", "Parameter is null!");

            //Generate mappings by pattern
            CPattern pattern;
            IList<AbstractState> states;
            // The three loops follow one scheme: fetch the pattern's list or create a
            // SynchronizedList, add the state only if it is not already there, and register a new
            // list after filling it. States sharing a pattern end up in one list, and equal states
            // are stored once.
            foreach (DirectoryState directoryState in directoryStates)
            {
                pattern = directoryState.DirectoryPattern;
                bool containsKeyPattern = _patternStateMapping.ContainsKey(pattern);
                IList<AbstractState> abstractStates = containsKeyPattern ? _patternStateMapping[pattern] : new SynchronizedList<AbstractState>();
                states = abstractStates;
                if (!states.Contains(directoryState))
                    states.Add(directoryState);
                if (!containsKeyPattern)
                    _patternStateMapping.Add(pattern, states);
            }
            foreach (FileState fileState in fileStates)
            {
                pattern = fileState.FilePattern;
                bool containsKeyPattern = _patternStateMapping.ContainsKey(pattern);
                IList<AbstractState> abstractStates = containsKeyPattern ? _patternStateMapping[pattern] : new SynchronizedList<AbstractState>();
                states = abstractStates;
                if (!states.Contains(fileState))
                    states.Add(fileState);
                if (!containsKeyPattern)
                    _patternStateMapping.Add(pattern, states);
            }
            foreach (RegistryKeyState registryKeyState in registryKeyStates)
            {
                pattern = registryKeyState.RegistryKeyPattern;
                bool containsKeyPattern = _patternStateMapping.ContainsKey(pattern);
                IList<AbstractState> abstractStates = containsKeyPattern ? _patternStateMapping[pattern] : new SynchronizedList<AbstractState>();
                states = abstractStates;
                if (!states.Contains(registryKeyState))
                    states.Add(registryKeyState);
                if (!containsKeyPattern)
                    _patternStateMapping.Add(pattern, states);
            }
            //Generate mappings by Group
            foreach (CGroup group in groups)
            {
                // Groups without a state list are left out, which also hides them from Groups and
                // from every query below.
                if (group.States != null)
                {
                    // Holding the list's SyncRoot keeps other code that locks on it away while the
                    // list is stored; Dictionary.Add throws ArgumentException if the same group
                    // appears twice.
                    lock (group.States.SyncRoot)
                    {
                        _groupStateMapping.Add(group, group.States);
                    }
                }
            }
        } // WgoResults

        public IEnumerable<AbstractState> GetStatesForGroup(CGroup cGroup)
        {
            // Returns a copy, so callers can change the result without touching the group's list;
            // an unknown group yields an empty list.
            IEnumerable<AbstractState> stateResult = _groupStateMapping.ContainsKey(cGroup) ? _groupStateMapping[cGroup] : new List<AbstractState>();
            List<AbstractState> retVal = new List<AbstractState>();
            retVal.AddRange(stateResult);
            return retVal;
        }


        /// <summary>
        /// A null or empty name gathers FileState entries from all groups in Groups order;
        /// otherwise Equals compares names case-sensitively and only the first match is used.
        /// </summary>
        public List<FileState> GetFileStates(string groupName = null)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                List<FileState> result = new List<FileState>();
                foreach (CGroup cGroup in Groups)
                {
                    result.AddRange(cGroup.States.GetListOfType<FileState>());
                }
                return result;
            }
            else
            {
                CGroup exGroup = Groups.FirstOrDefault(cGroup => cGroup.Name.Equals(groupName));
                if (exGroup != null) return exGroup.States.GetListOfType<FileState>();
                return new List<FileState>();
            }
        }

        public List<FileContentState> GetFileContentStates(string groupName = null)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                List<FileContentState> fileStates = new List<FileContentState>();
                foreach (CGroup cGroup in Groups)
                {
                    fileStates.AddRange(cGroup.States.GetListOfType<FileContentState>());
                }
                return fileStates;
            }
            else
            {
                CGroup exGroup = Groups.FirstOrDefault(cGroup => cGroup.Name.Equals(groupName));
                if (exGroup != null) return exGroup.States.GetListOfType<FileContentState>();
                return new List<FileContentState>();
            }
        }

        /// <summary>
        /// Unlike the file queries the name has no default, but null or empty still means all
        /// groups.
        /// </summary>
        public List<RegistryKeyState> GetRegistryStates(string groupName)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                List<RegistryKeyState> result = new List<RegistryKeyState>();
                foreach (CGroup cGroup in Groups)
                {
                    result.AddRange(cGroup.States.GetListOfType<RegistryKeyState>());
                }
                return result;
            }
            else
            {
                CGroup exGroup = Groups.FirstOrDefault(cGroup => cGroup.Name.Equals(groupName));
                if (exGroup != null) return exGroup.States.GetListOfType<RegistryKeyState>();
                return new List<RegistryKeyState>();
            }
        }

        /// <summary>
        /// The all-groups path calls GetCopyOfElements on each group's list, while a named group
        /// goes through GetListOfType&lt;AbstractState&gt;.
        /// </summary>
        public List<AbstractState> GetAllStatesForGroup(string groupName)
        {
            if (String.IsNullOrEmpty(groupName))
            {
                List<AbstractState> fileStates = new List<AbstractState>();
                foreach (CGroup cGroup in Groups)
                {
                    fileStates.AddRange(cGroup.States.GetCopyOfElements());
                }
                return fileStates;
            }
            else
            {
                CGroup exGroup = Groups.FirstOrDefault(cGroup => cGroup.Name.Equals(groupName));
                if (exGroup != null) return exGroup.States.GetListOfType<AbstractState>();
                return new List<AbstractState>();
            }
        }
    }
}
