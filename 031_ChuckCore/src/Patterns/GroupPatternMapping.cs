using System.Collections.Generic;
using ChuckCore.Model.Patterns;

namespace ChuckCore.Patterns
{
    /// <summary>
    /// Tells which patterns a group holds: those its PatternIds name, with what each needs to be
    /// scanned: the disks of directory patterns, the parent file pattern of a content pattern and the
    /// parent key pattern of a registry data pattern.
    /// </summary>
    public class GroupPatternMapping
    {
        private readonly Dictionary<long, CPattern> _patternsById = new Dictionary<long, CPattern>();

        public GroupPatternMapping(IEnumerable<CPattern> patterns)
        {
            foreach (CPattern pattern in patterns)
                _patternsById[pattern.Id] = pattern;
        }

        public List<CPattern> GetPatternsForGroup(CGroup group)
        {
            var result = new List<CPattern>();
            foreach (long id in group.PatternIds)
            {
                CPattern pattern;
                if (_patternsById.TryGetValue(id, out pattern))
                    Add(pattern, result);
            }
            return result;
        }

        private static void Add(CPattern pattern, List<CPattern> result)
        {
            if (pattern == null || result.Contains(pattern))
                return;
            result.Add(pattern);
            var contentPattern = pattern as CFileContentPattern;
            if (contentPattern != null)
                Add(contentPattern.ParentFilePattern, result);
            var filePattern = pattern as CFilePattern;
            if (filePattern != null)
                foreach (CDirectoryPattern directory in filePattern.ParentDirectories)
                    AddDisks(directory, result);
            var directoryPattern = pattern as CDirectoryPattern;
            if (directoryPattern != null)
                AddDisks(directoryPattern, result);
            var dataPattern = pattern as CRegistryDataPattern;
            if (dataPattern != null)
                Add(dataPattern.ParentRegistryKey, result);
        }

        private static void AddDisks(CDirectoryPattern directory, List<CPattern> result)
        {
            foreach (CDiskPattern disk in directory.Disks)
                Add(disk, result);
        }
    }
}
