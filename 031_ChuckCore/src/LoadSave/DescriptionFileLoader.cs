using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ChuckCore.Collections;
using ChuckCore.Model;
using ChuckCore.Model.Patterns;
using ChuckCore.Patterns;

namespace ChuckCore.LoadSave
{
    /// <summary>
    /// Loads a rules file: XML whose root &lt;Rules&gt; holds the patterns as elements Category, Disk,
    /// Directory, File, FileContent, Registry, RegistryData and Group, each with the members of its
    /// pattern class (XmlSerializer's form, see rules/Rules.xml). Patterns name each other by Id
    /// (CategoryId, DiskPatternIds, ParentDirectoryIds, ParentFilePatternId, ParentRegistryPatternId,
    /// PatternIds, MoveToGroupAfter...Id); child categories and groups nest in their parents. The
    /// loader links the objects and lists every pattern, nested ones too, in Patterns.
    /// </summary>
    public class DescriptionFileLoader
    {
        [XmlRoot("Rules")]
        public class RulesFile
        {
            [XmlElement("Category", typeof(CCategoryPattern))]
            [XmlElement("Disk", typeof(CDiskPattern))]
            [XmlElement("Directory", typeof(CDirectoryPattern))]
            [XmlElement("File", typeof(CFilePattern))]
            [XmlElement("FileContent", typeof(CFileContentPattern))]
            [XmlElement("Registry", typeof(CRegistryPattern))]
            [XmlElement("RegistryData", typeof(CRegistryDataPattern))]
            [XmlElement("Group", typeof(CGroup))]
            public List<CPattern> Patterns = new List<CPattern>();
        }

        public DescriptionFileLoader(string filePath)
        {
            RulesFile rules;
            using (var stream = File.OpenRead(filePath))
                rules = (RulesFile)new XmlSerializer(typeof(RulesFile)).Deserialize(stream);

            Patterns = new List<CPattern>();
            foreach (CPattern pattern in rules.Patterns)
                AddWithChildren(pattern);
            Dictionary<long, CPattern> byId = Patterns.ToDictionary(pattern => pattern.Id);
            foreach (CPattern pattern in Patterns)
                Link(pattern, byId);
            GroupPatternMapping = new GroupPatternMapping(Patterns);
        }

        public List<CPattern> Patterns { get; private set; }

        public GroupPatternMapping GroupPatternMapping { get; private set; }

        private void AddWithChildren(CPattern pattern)
        {
            Patterns.Add(pattern);
            var category = pattern as CCategoryPattern;
            if (category != null)
            {
                category.ChildCategories = category.ChildCategories ?? new List<CCategoryPattern>();
                category.SetAsParentInChildPatterns();
                foreach (CCategoryPattern child in category.ChildCategories)
                    AddWithChildren(child);
            }
            var group = pattern as CGroup;
            if (group != null)
            {
                group.ChildGroups = group.ChildGroups ?? new List<CGroup>();
                group.SetAsParentInChildGroups();
                foreach (CGroup child in group.ChildGroups)
                    AddWithChildren(child);
            }
        }

        private static T Find<T>(Dictionary<long, CPattern> byId, long id) where T : CPattern
        {
            CPattern pattern;
            return byId.TryGetValue(id, out pattern) ? pattern as T : null;
        }

        private static void Link(CPattern pattern, Dictionary<long, CPattern> byId)
        {
            var disk = pattern as CDiskPattern;
            if (disk != null)
                disk.Category = Find<CCategoryPattern>(byId, disk.CategoryId);
            var directory = pattern as CDirectoryPattern;
            if (directory != null)
            {
                directory.Category = Find<CCategoryPattern>(byId, directory.CategoryId);
                directory.Disks = directory.DiskPatternIds.Select(id => Find<CDiskPattern>(byId, id)).Where(p => p != null).ToList();
            }
            var file = pattern as CFilePattern;
            if (file != null)
                file.ParentDirectories = file.ParentDirectoryIds.Select(id => Find<CDirectoryPattern>(byId, id)).Where(p => p != null).ToList();
            var content = pattern as CFileContentPattern;
            if (content != null)
                content.ParentFilePattern = Find<CFilePattern>(byId, content.ParentFilePatternId);
            var registry = pattern as CRegistryPattern;
            if (registry != null)
            {
                registry.Category = Find<CCategoryPattern>(byId, registry.CategoryId);
                registry.IsRegistryValue = !string.IsNullOrEmpty(registry.RegistryValueName);
            }
            var data = pattern as CRegistryDataPattern;
            if (data != null)
                data.ParentRegistryKey = Find<CRegistryPattern>(byId, data.ParentRegistryPatternId);
            var group = pattern as CGroup;
            if (group != null)
            {
                group.Patterns = group.PatternIds.Select(id => Find<CPattern>(byId, id)).Where(p => p != null).ToList();
                group.MoveToGroupAfterSuccess = Find<CGroup>(byId, group.MoveToGroupAfterSuccessId);
                group.MoveToGroupAfterFailure = Find<CGroup>(byId, group.MoveToGroupAfterFailureId);
                group.MoveToGroupAfterNoResult = Find<CGroup>(byId, group.MoveToGroupAfterNoResultId);
                group.States = group.States ?? new SynchronizedList<AbstractState>(0);
            }
        }
    }
}
