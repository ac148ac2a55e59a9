/*
 * Holds a group of patterns as a tree node: each group lists its patterns both as objects and as
 * ids, links to a parent and child groups, and can name follow-up groups for success, failure and
 * no result. Every object reference that XML serialization ignores has a public id field or list
 * kept in step by its setter. UpdateExistingOrAddPattern merges an incoming pattern into a list:
 * ArePatternsEqual finds a match by name, type and parent id, and CopyNotChangedPatternValues then
 * moves the new settings onto the match. States live in a SynchronizedList per group, and
 * MoveStateToNewGroup shifts one state between two groups while holding both lists' locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ChuckCore.Collections;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Interfaces;
using ChuckCore.Patterns;
using Action = ChuckCore.Model.Enums.Action;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Beschreibt eine standart Gruppe
    /// </summary>
    public class CGroup : CPattern
    {
        #region Constructor
        /// <summary>
        /// The parent must already have a ChildGroups list, because the ParentGroup setter adds
        /// this group to the parent's list.
        /// </summary>
        public CGroup(string patternName, CGroup parentGroup)
            : base(patternName, PatternType.GROUP)
        {
            // Only the parent's list is touched here, so it does not matter that this group's own
            // ChildGroups is created on the next line.
            ParentGroup = parentGroup;
            ChildGroups = new List<CGroup>();
        }

        public CGroup(string patternName, CGroup parentGroup, List<CCategoryPattern> childCategories)
            : base(patternName, PatternType.GROUP)
        {
            ParentGroup = parentGroup;
            ChildGroups = new List<CGroup>();
        }

        /// <summary>
        /// This base constructor issues no Id, so Id stays 0 until it is set, and ChildGroups stays
        /// null; the null checks in RemoveReferences and GetAllChildGroups cover that case.
        /// </summary>
        public CGroup()
            : base(PatternType.GROUP)
        {
            States = new SynchronizedList<AbstractState>(0);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gibt an, welche Aktion ausgeführt werden soll, wenn Dateien gefunden wurden
        /// </summary>
        public Action GroupAction;
        /// <summary>
        /// Serialized mirror of MoveToGroupAfterSuccess. Only the property setter keeps the two in
        /// step; writing this field alone leaves the object reference unchanged.
        /// </summary>
        public long MoveToGroupAfterSuccessId;
        private CGroup _moveToGroupAfterSuccess = null;
        [System.Xml.Serialization.XmlIgnore]
        public CGroup MoveToGroupAfterSuccess {
            get {
                return _moveToGroupAfterSuccess;
            }
            set {
                _moveToGroupAfterSuccess = value;
                // Int64.MinValue marks "no group", the same sentinel ArePatternsEqual uses for a
                // group without a parent.
                if (value == null)
                    MoveToGroupAfterSuccessId = Int64.MinValue;
                else
                    MoveToGroupAfterSuccessId = value.Id;
            }
        }
        public long MoveToGroupAfterFailureId;
        private CGroup _moveToGroupAfterFailure = null;
        [System.Xml.Serialization.XmlIgnore]
        public CGroup MoveToGroupAfterFailure
        {
            get
            {
                return _moveToGroupAfterFailure;
            }
            set
            {
                _moveToGroupAfterFailure = value;
                if (value == null)
                    MoveToGroupAfterFailureId = Int64.MinValue;
                else
                    MoveToGroupAfterFailureId = value.Id;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        private List<CPattern> _patterns = new List<CPattern>();
        /// <summary>
        /// Ids of Patterns in the same order. The Patterns setter rebuilds this list, and
        /// AddPattern appends to it.
        /// </summary>
        public List<long> PatternIds = new List<long>();
        [System.Xml.Serialization.XmlIgnore]
        public List<CPattern> Patterns
        {
            get
            {
                return _patterns;
            }
            set
            {
                // The given list is kept by reference and the ids are rebuilt from it. For
                // example, patterns with Id 5 and 7 give PatternIds [5, 7]. A pattern that appears
                // twice in the list also gives its id twice.
                _patterns = value;
                PatternIds.Clear();
                foreach (CPattern pattern in value)
                {
                    PatternIds.Add(pattern.Id);
                }
            }
        }

        public long MoveToGroupAfterNoResultId;
        private CGroup _moveToGroupAfterNoResult = null;
        [System.Xml.Serialization.XmlIgnore]
        public CGroup MoveToGroupAfterNoResult
        {
            get
            {
                return _moveToGroupAfterNoResult;
            }
            set
            {
                _moveToGroupAfterNoResult = value;
                if (value == null)
                    MoveToGroupAfterNoResultId = Int64.MinValue;
                else
                    MoveToGroupAfterNoResultId = value.Id;
            }
        }

        private CGroup _parentGroup;
        [System.Xml.Serialization.XmlIgnore]
        public CGroup ParentGroup
        {
            get { return _parentGroup; }
            // Detaches this group from the old parent's ChildGroups before joining the new one.
            // Null detaches it. Setting the same parent again removes the group and adds it back
            // at the end of the parent's list.
            set
            {
                if (_parentGroup != null) {
                    _parentGroup.ChildGroups.Remove(this);
                }
                _parentGroup = value;
                if (_parentGroup != null) {
                    _parentGroup.ChildGroups.Add(this);
                }
            }
        }

        public List<CGroup> ChildGroups { get; set; }

        public int ExecutionOrderIndex { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public SynchronizedList<AbstractState> States {
            get { return _states; }
            set { _states = value; }
        }
        #region Static
        /// <summary>
        /// These static members are shared by every group instance rather than held per group.
        /// </summary>
        public static List<CGroup> AllGroups { get; set; }
        public static GroupPatternMapping GroupPatternMapping { get; set; }
        public static Dictionary<string, CDiskPattern> DiskPatterns { get; set; }

        #endregion
        private SynchronizedList<AbstractState> _states = new SynchronizedList<AbstractState>(0);

        #endregion Properties
        #region mergePatterns

        /// <summary>
        /// Adds the pattern to this group and to the list without any equality check, so an equal
        /// pattern already in the list is not merged.
        /// </summary>
        public void UpdateExistingOrAddPatternOld(List<CPattern> patterns, CPattern pattern)
        {
            AddPattern(pattern);
            patterns.Add(pattern);
        }

        public static bool AreCategoryNamesEqual(string name1, string name2)
        {
            // Trims both names and compares them case-insensitively, so " Docs " equals "docs". A
            // null name throws.
            return ((name1.Trim().ToLowerInvariant()).Equals(name2.Trim().ToLowerInvariant()));
        }
        private bool ArePatternsEqual(CPattern pattern1, CPattern pattern2)
        {
            // Two patterns match only if their names are equal under AreCategoryNamesEqual, their
            // types agree and, below, their parent ids agree.
            bool isEqual = AreCategoryNamesEqual(pattern1.Name, pattern2.Name) && pattern1.PatternType.Equals(pattern2.PatternType);
            if (isEqual) {
                long parentId1 = -1;
                long parentId2 = -1;
                switch (pattern1.PatternType) {
                    case ChuckCore.Model.Enums.PatternType.CATEGORY:
                        var c1p1 = pattern1 as CCategoryPattern;
                        var c1p2 = pattern2 as CCategoryPattern;
                        // ParentCategory must be non-null for both patterns, or this throws.
                        parentId1 = c1p1.ParentCategory.Id;
                        parentId2 = c1p2.ParentCategory.Id;
                        break;
                    case ChuckCore.Model.Enums.PatternType.DIRECTORY:
                        var dirPatter1 = pattern1 as CDirectoryPattern;
                        var dirPatter2 = pattern2 as CDirectoryPattern;
                        parentId1 = dirPatter1.CategoryId;
                        parentId2 = dirPatter2.CategoryId;
                        break;
                    case ChuckCore.Model.Enums.PatternType.DISK:
                        var diskPatter1 = pattern1 as CDiskPattern;
                        var diskPatter2 = pattern2 as CDiskPattern;
                        parentId1 = diskPatter1.Category.Id;
                        parentId2 = diskPatter2.Category.Id;
                        break;
                    case ChuckCore.Model.Enums.PatternType.FILE_CONTENT:
                        var filePatter1 = pattern1 as CFileContentPattern;
                        var filePatter2 = pattern2 as CFileContentPattern;
                        parentId1 = filePatter1.ParentFilePatternId;
                        parentId2 = filePatter2.ParentFilePatternId;
                        // For file content patterns the regexes must also agree once \r\n, a lone
                        // \r and \n are all turned into \n. So "a\r\nb" and "a\rb" both compare as
                        // "a\nb".
                        isEqual &= Regex.Replace(filePatter1.ContentRegex, @"\r\n?|\n", "\n").Equals(Regex.Replace(filePatter2.ContentRegex, @"\r\n?|\n", "\n"));
                        break;
                    case ChuckCore.Model.Enums.PatternType.FILE:
                        var fPatter1 = pattern1 as CFilePattern;
                        var fPatter2 = pattern2 as CFilePattern;
                        // Only the first parent directory id is compared. An empty
                        // ParentDirectoryIds throws ArgumentOutOfRangeException.
                        parentId1 = fPatter1.ParentDirectoryIds[0];
                        parentId2 = fPatter2.ParentDirectoryIds[0];
                        break;
                    case ChuckCore.Model.Enums.PatternType.GROUP:
                        var gPatter1 = pattern1 as CGroup;
                        var gPatter2 = pattern2 as CGroup;
                        // Two top-level groups both get Int64.MinValue and so count as having the
                        // same parent.
                        parentId1 = gPatter1.ParentGroup != null ? gPatter1.ParentGroup.Id : Int64.MinValue;
                        parentId2 = gPatter2.ParentGroup != null ? gPatter2.ParentGroup.Id : Int64.MinValue;
                        break;
                    case ChuckCore.Model.Enums.PatternType.REGISTRY_DATA:
                        CRegistryDataPattern registryPattern1 = pattern1 as CRegistryDataPattern;
                        CRegistryDataPattern registryPattern2 = pattern2 as CRegistryDataPattern;
                        parentId1 = registryPattern1.ParentRegistryPatternId;
                        parentId2 = registryPattern2.ParentRegistryPatternId;
                        break;
                    case ChuckCore.Model.Enums.PatternType.REGISTRY_VALUE:
                        var rPatter1 = pattern1 as CRegistryPattern;
                        var rPatter2 = pattern2 as CRegistryPattern;
                        parentId1 = rPatter1.CategoryId;
                        parentId2 = rPatter2.CategoryId;
                        break;
                    // An unlisted type gets -1, which the check below treats as never equal.
                    default:
                        parentId1 = -1;
                        parentId2 = -1;
                        break;
                }
                // A parent id of -1 blocks a match even when both sides have it.
                isEqual = isEqual && (parentId1 != -1) && parentId1 == parentId2;
            }
            return isEqual;
        }

        public CPattern UpdateExistingOrAddPattern(List<CPattern> patterns, CPattern pattern)
        {
            // FindLastIndex picks the last equal entry when the list holds several.
            int index = patterns.FindLastIndex(p => ArePatternsEqual(p, pattern));
            if (index == -1) {
                AddPattern(pattern);
                patterns.Add(pattern);
                return pattern;
            }
            // On a match, the incoming pattern is not added to the group. The existing instance
            // takes its values and is returned, so callers should use the return value instead of
            // the argument.
            CPattern patternToModify = patterns[index];
            CopyNotChangedPatternValues(patternToModify, pattern);
            return patternToModify;
        }

        private List<T> MergeCPatterns<T>(List<T> newPatterns, List<T> oldPatterns, Func<T, T, Boolean> comparePredicate) where T : class
        {
            // Old items that have a partner in the new list under the predicate.
            List<T> notChangingCPatterns = oldPatterns.Where(p => (newPatterns.FindIndex(o => comparePredicate(p, o)) != -1)).ToList();
            List<T> addNewCPatterns = newPatterns.Where(p => (notChangingCPatterns.FindIndex(o => comparePredicate(p, o)) == -1)).ToList();
            List<T> removeOldCPatterns = oldPatterns.Where(p => (notChangingCPatterns.FindIndex(o => comparePredicate(p, o)) == -1)).ToList();
            // For example, by name with old [A, B] and new [A', C]: notChanging is [A], addNew is
            // [C], removeOld is [B], and the result is [A, C, B]. Matched items keep the old
            // instance, and Union drops repeats by the type's default equality.
            return notChangingCPatterns.Union(addNewCPatterns).Union(removeOldCPatterns).ToList();
        }

        /// <summary>
        /// Copies settings from newPattern onto oldPattern, which stays the live instance. Lists
        /// are merged so that entries only on the old side are kept. Where a parent's name differs,
        /// the new parent is assigned first and a NotImplementedException follows, so the change is
        /// already in place when the caller sees the exception.
        /// </summary>
        private void CopyNotChangedPatternValues(CPattern oldPattern, CPattern newPattern)
        {
            oldPattern.Name = oldPattern.Name.Trim();
            switch (oldPattern.PatternType) {
                case ChuckCore.Model.Enums.PatternType.FILE:
                    var filePattern1 = oldPattern as CFilePattern;
                    var filePattern2 = newPattern as CFilePattern;
                    // Going through the ParentDirectories setter also rebuilds ParentDirectoryIds
                    // from the merged list.
                    filePattern1.ParentDirectories = MergeCPatterns(filePattern2.ParentDirectories, filePattern1.ParentDirectories, (p, o) => o.Name.Equals(p.Name));
                    filePattern1.MinAgeInTicks = filePattern2.MinAgeInTicks;
                    filePattern1.DeletePrevented = filePattern2.DeletePrevented;
                    // Regexes from both sides are kept, each once.
                    filePattern1.FileRegexes = filePattern1.FileRegexes.Union(filePattern2.FileRegexes).Distinct().ToList();
                    break;
                case ChuckCore.Model.Enums.PatternType.CATEGORY:
                    var c1p1 = oldPattern as CCategoryPattern;
                    var c1p2 = newPattern as CCategoryPattern;
                    if (!c1p1.ParentCategory.Name.Equals(c1p2.ParentCategory.Name)) {
                        c1p1.ParentCategory = c1p2.ParentCategory;
                        throw new NotImplementedException("ParentCategory zu ändern, könnte zu Fehlern führen");
                    }
                    c1p1.ImageName = c1p2.ImageName;
                    c1p1.ChildCategories = MergeCPatterns(c1p2.ChildCategories, c1p1.ChildCategories, (p, o) => o.Name.Equals(p.Name));
                    c1p1.CheckForKeyOrFileString = c1p2.CheckForKeyOrFileString;
                    break;
                case ChuckCore.Model.Enums.PatternType.DIRECTORY:
                    var d2p1 = oldPattern as CDirectoryPattern;
                    var d2p2 = newPattern as CDirectoryPattern;
                    d2p1.Disks = MergeCPatterns(d2p2.Disks, d2p1.Disks, (p, o) => o.Name.Equals(p.Name));
                    // Lower-casing happens after the union, so case variants collapse. For
                    // example, old ["C:\A"] and new ["c:\a", "X"] give ["c:\a", "x"].
                    d2p1.DirectoryRegexes = d2p1.DirectoryRegexes.Union(d2p2.DirectoryRegexes).Select(p => p.ToLowerInvariant()).Distinct().ToList();
                    if (!d2p2.Category.Name.Equals(d2p1.Category.Name)) {
                        d2p1.Category = d2p2.Category;
                        throw new NotImplementedException("Category zu ändern, könnte zu Fehlern führen");
                    }
                    break;
                case ChuckCore.Model.Enums.PatternType.DISK:
                    var diskPattern1 = oldPattern as CDiskPattern;
                    var diskPattern2 = newPattern as CDiskPattern;
                    diskPattern1.DeviceTypes = MergeCPatterns(diskPattern1.DeviceTypes, diskPattern2.DeviceTypes, (o, p) => o.Device == p.Device);
                    diskPattern1.DiskNames = MergeCPatterns(diskPattern2.DiskNames, diskPattern1.DiskNames, (o, p) => o.Equals(p));
                    diskPattern1.Writable = diskPattern2.Writable;
                    break;
                case ChuckCore.Model.Enums.PatternType.REGISTRY_DATA:
                    CRegistryDataPattern registryEntryPattern1 = oldPattern as CRegistryDataPattern;
                    CRegistryDataPattern registryEntryPattern2 = newPattern as CRegistryDataPattern;
                    registryEntryPattern1.ActionWhenToPeroform = registryEntryPattern2.ActionWhenToPeroform;
                    registryEntryPattern1.CreateKeyIfItDoesntExist = registryEntryPattern2.CreateKeyIfItDoesntExist;
                    registryEntryPattern1.DataToBeCheckedFor = registryEntryPattern2.DataToBeCheckedFor;
                    registryEntryPattern1.DataToBeSet = registryEntryPattern2.DataToBeSet;
                    registryEntryPattern1.DataType = registryEntryPattern2.DataType;
                    registryEntryPattern1.InvertSearch = registryEntryPattern2.InvertSearch;
                    if (!registryEntryPattern1.ParentRegistryKey.Name.Equals(registryEntryPattern2.ParentRegistryKey.Name)) {
                        registryEntryPattern1.ParentRegistryKey = registryEntryPattern2.ParentRegistryKey;
                        throw new NotImplementedException("ParentRegistryKey zu ändern, könnte zu Fehlern führen");
                    }

                    // Required state ids from both sides are kept, each once.
                    registryEntryPattern1.ReqiredStateIdsBeforeExecuting = registryEntryPattern1.ReqiredStateIdsBeforeExecuting.Union(registryEntryPattern2.ReqiredStateIdsBeforeExecuting).Distinct().ToList();
                    registryEntryPattern1.ReqiredStateIdsInverseBeforeExecuting = registryEntryPattern1.ReqiredStateIdsInverseBeforeExecuting.Union(registryEntryPattern2.ReqiredStateIdsInverseBeforeExecuting).Distinct().ToList();
                    break;
                case ChuckCore.Model.Enums.PatternType.FILE_CONTENT:
                    var fcPattern1 = oldPattern as CFileContentPattern;
                    var fcPattern2 = newPattern as CFileContentPattern;
                    fcPattern1.ContentRegex = fcPattern2.ContentRegex;
                    fcPattern1.ContentRegexReplacedGroup = fcPattern2.ContentRegexReplacedGroup;
                    fcPattern1.ContentRegexReplacement = fcPattern2.ContentRegexReplacement;
                    fcPattern1.InvertRegex = fcPattern2.InvertRegex;
                    fcPattern1.RegexType = fcPattern2.RegexType;
                    fcPattern1.ReplaceRegexAction = fcPattern2.ReplaceRegexAction;
                    if (!fcPattern2.ParentFilePattern.Name.Equals(fcPattern1.ParentFilePattern.Name)) {
                        fcPattern1.ParentFilePattern = fcPattern2.ParentFilePattern;
                        throw new NotImplementedException("Category zu ändern, könnte zu Fehlern führen");
                    }
                    break;
                case ChuckCore.Model.Enums.PatternType.GROUP:
                    // Any attempt to merge a group into an existing group ends in this exception.
                    throw new NotImplementedException("Neue Gruppen synchornisieren ist noch nicht implementiert.");
                case ChuckCore.Model.Enums.PatternType.REGISTRY_VALUE:
                    var rPatter1 = oldPattern as CRegistryPattern;
                    var rPatter2 = newPattern as CRegistryPattern;
                    rPatter1.IsRegistryValue = rPatter2.IsRegistryValue;
                    rPatter1.RegistryKeyRegex = rPatter2.RegistryKeyRegex;
                    rPatter1.RegistryValueName = rPatter2.RegistryValueName;
                    if (!rPatter2.Category.Name.Equals(rPatter1.Category.Name)) {
                        rPatter1.Category = rPatter2.Category;
                        throw new NotImplementedException("Category zu ändern, könnte zu Fehlern führen");
                    }
                    break;
            }
        }

        /// <summary>
        /// Works the other way round from CopyNotChangedPatternValues: the new pattern takes the
        /// old Id and, for file patterns, the merged directory list, while the old pattern is left
        /// as it is.
        /// </summary>
        private void CopyNotChangedPatternValuesOld(CPattern oldPattern, CPattern newPattern)
        {
            newPattern.Id = oldPattern.Id;
            switch (oldPattern.PatternType) {
                case PatternType.FILE:
                    var p1 = oldPattern as CFilePattern;
                    var p2 = newPattern as CFilePattern;
                    List<CDirectoryPattern> notChangingDirectories =
                        p1.ParentDirectories.Where(p => ((p2.ParentDirectories.FindIndex(o => (o.Name.Equals(p.Name)))) != -1)).ToList();
                    List<CDirectoryPattern> addNewDirectories =
                        p2.ParentDirectories.Where(p => notChangingDirectories.FindIndex(o => o.Name.Equals(p.Name)) == -1).ToList();
                    List<CDirectoryPattern> removeOldDirectories =
                        p1.ParentDirectories.Where(p => notChangingDirectories.FindIndex(o => o.Name.Equals(p.Name)) == -1).ToList();
                    p2.ParentDirectories = notChangingDirectories.Union(addNewDirectories).Union(removeOldDirectories).ToList();
                    break;
                case PatternType.CATEGORY:
                    break;
                case PatternType.DIRECTORY:
                    break;
                case PatternType.DISK:
                    break;
                case PatternType.GROUP:
                    break;
                case PatternType.REGISTRY_VALUE:
                    break;
                case PatternType.FILE_CONTENT:
                    break;
                case PatternType.REGISTRY_DATA:
                    break;
                default:
                    return;
            }
        }
        #endregion
        /// <summary>
        /// Compares by Id, not by reference, and counts this group itself. It returns true when
        /// cGroup is this group or any descendant, searching depth-first through ChildGroups.
        /// </summary>
        public bool HasChildInTree(CGroup cGroup)
        {
            if (Id == cGroup.Id)
                return true;

            return ChildGroups.Any(categoryPattern => categoryPattern.HasChildInTree(cGroup));
        }

        #region ToString
        public override string ToString()
        {
            // Recurses through the parents, so a leaf under Root and Child prints as
            // "Root\Child\Leaf".
            if (ParentGroup != null)
                return ParentGroup + @"\" + Name;

            return Name;
        }
        #endregion ToString

        /// <summary>
        /// Fills in parent links down the whole tree from the ChildGroups lists. It writes the
        /// private field rather than the ParentGroup setter, because the setter would remove and
        /// re-add each child in the very list being enumerated and so break the loop.
        /// </summary>
        public void SetAsParentInChildGroups()
        {
            foreach (CGroup childGroup in ChildGroups) {
                childGroup._parentGroup = this;
                childGroup.SetAsParentInChildGroups();
            }
        }

        /// <summary>
        /// For a removed group, it drops it from ChildGroups, clears every follow-up link that
        /// points at it, and detaches from it as parent. The setter used for that also takes this
        /// group out of the removed group's ChildGroups. Any pattern type is then removed from
        /// Patterns.
        /// </summary>
        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            var groupPattern = patternToBeRemoved as CGroup;
            if (groupPattern != null) {
                if (ChildGroups != null)
                    ChildGroups.Remove(groupPattern);
                if ((MoveToGroupAfterFailure != null) && (MoveToGroupAfterFailure == groupPattern))
                    MoveToGroupAfterFailure = null;
                if ((MoveToGroupAfterNoResult != null) && (MoveToGroupAfterNoResult == groupPattern))
                    MoveToGroupAfterNoResult = null;
                if ((MoveToGroupAfterSuccess != null) && (MoveToGroupAfterSuccess == groupPattern))
                    MoveToGroupAfterSuccess = null;
                if ((ParentGroup != null) && (ParentGroup == groupPattern))
                    ParentGroup = null;
            }
            if (Patterns != null) {
                List<CPattern> newPatterns = Patterns;
                newPatterns.Remove(patternToBeRemoved);
                // Assigning the same list back through the setter rebuilds PatternIds, so the
                // removed pattern's id disappears as well.
                Patterns = newPatterns;
            }
        }

        /// <summary>
        /// Collects all descendants, not this group itself, with each child's own descendants
        /// placed before the child. For example, A with child B and grandchild C gives [C, B].
        /// </summary>
        public IEnumerable<CGroup> GetAllChildGroups()
        {
            var childGroups = new List<CGroup>();
            if (ChildGroups != null) {
                foreach (CGroup childGroup in ChildGroups) {
                    childGroups.AddRange(childGroup.GetAllChildGroups());
                    childGroups.Add(childGroup);
                }
            }
            return childGroups;
        }
        #region Moving
        public static void MoveStateToNewGroup(AbstractState state, CGroup oldGroup, CGroup newGroup)
        {
            // A null state or group makes the call do nothing.
            if (state == null)
                return;
            if (oldGroup == null)
                return;
            if (newGroup == null)
                return;

            // Both lists are locked so the state is never in both groups or in neither while it
            // moves. The locks are always taken in order of group Id, so two threads moving
            // between the same two groups take them in the same order.
            CGroup firstGroup = oldGroup.Id <= newGroup.Id ? oldGroup : newGroup;
            CGroup secondGroup = firstGroup == oldGroup ? newGroup : oldGroup;
            lock (firstGroup.States) {
                lock (secondGroup.States) {
                    // The Contains check keeps a state from being listed twice in the target
                    // group. When old and new are the same group, the nested lock is re-entrant,
                    // and the state is removed and then added back at the end of the list.
                    oldGroup.States.Remove(state);
                    if (!newGroup.States.Contains(state))
                        newGroup.States.Add(state);
                }
            }
        }

        public void AddPattern(CPattern newPattern)
        {
            // PatternIds is only appended to below, not cleared, because the list is created here
            // from nothing.
            if (Patterns == null)
                Patterns = new List<CPattern>();
            // Both the object and its id are added at most once, so calling this again with the
            // same pattern changes nothing.
            if (!Patterns.Contains(newPattern))
                Patterns.Add(newPattern);
            if (!PatternIds.Contains(newPattern.Id))
                PatternIds.Add(newPattern.Id);
        }

        // static
        internal static void MoveStateToNewGroup(IDeletableState deletableState, CGroup oldGroup, CGroup newGroup)
        {
            // A state that is not an AbstractState is ignored without notice.
            AbstractState deletableAbstractState = deletableState as AbstractState;
            if (deletableAbstractState == null)
                return;
            MoveStateToNewGroup(deletableAbstractState, oldGroup, newGroup);
        }
        #endregion //Moving
    }
}
