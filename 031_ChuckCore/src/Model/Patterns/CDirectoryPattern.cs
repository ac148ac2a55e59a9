/*
 * Describes a directory search pattern made of a set of disk patterns, a list of directory regular
 * expressions and an owning category. The Disks and Category setters keep DiskPatternIds and
 * CategoryId in step with the object references marked XmlIgnore, so only the ids are serialized.
 * Blacklist, whitelist and key-or-file checks pass up through Category, and the image name comes
 * from the category too.
 */
using System;
using System.Collections.Generic;
using ChuckCore.Model.Enums;
using System.Xml.Serialization;
using ChuckCore.Patterns;

namespace ChuckCore.Model.Patterns
{
    public class CDirectoryPattern : CPattern, IFilePattern
    {
        #region attributes

        private List<CDiskPattern> _disks = new List<CDiskPattern>();
        /// <summary>
        /// Id mirror of _disks, rebuilt by the Disks setter; as a settable public property it is
        /// what XML serialization writes and reads.
        /// </summary>
        private List<long> _diskPatternIds = new List<long>(); 
        public List<string> DirectoryRegexes;
        private CCategoryPattern _category;
        #endregion

        #region properties

        [XmlIgnore]
        public List<CDiskPattern> Disks
        {
            get { return _disks; }
            set
            {
                // The id list is cleared and refilled from the new disks, skipping repeats, so two
                // disk patterns with the same Id give one entry; a direct DiskPatternIds
                // assignment is not checked against Disks.
                _diskPatternIds.Clear();
                foreach (var cDiskPattern in value)
                {
                    if (!DiskPatternIds.Contains(cDiskPattern.Id))
                        DiskPatternIds.Add(cDiskPattern.Id);
                }
                _disks = value;
            }
        }
        public string ImageName { get { return GetImageName(); } }

        [XmlIgnore]
        public CCategoryPattern Category
        {
            get { return _category; }
            set
            {
                _category = value;
                // long.MinValue stands for no category in the serialized id.
                CategoryId = value == null ? long.MinValue : value.Id;
            }
        }

        public long CategoryId { get; set; }

        public List<long> DiskPatternIds
        {
            get { return _diskPatternIds; }
            set { _diskPatternIds = value; }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternName"> Musteranamen</param>
        /// <param name="disks"> Liste von Laufwerken wenn leer werden alle Laufwerken durchlaufen, sonst nur die angegebenen </param>
        /// <param name="directoryRegexeses"> Regulären Ausdruck der auf jedem Verzeichnis gematcht wird </param>
        /// <param name="parentCategory"> Kategorie, siehe: <seealso cref="CCategoryPattern"/> </param>
        public CDirectoryPattern(string patternName, List<CDiskPattern> disks, List<string> directoryRegexeses, CCategoryPattern parentCategory) 
            : base(patternName, PatternType.DIRECTORY)
        {
            Disks = disks;
            DirectoryRegexes = directoryRegexeses;
            Category = parentCategory;
        }
        public CDirectoryPattern() : base(PatternType.DIRECTORY)
        {
        }
        #endregion

        /// <summary>
        /// Puts every ancestor category in front of the name, outermost first: 'Temp' under
        /// 'Browser' under 'Cleanup' yields 'Cleanup -&gt; Browser -&gt; Temp'.
        /// </summary>
        public override string ToString()
        {
            string result = Name;
            CCategoryPattern parentCategoryPattern = Category;
            while (parentCategoryPattern != null)
            {
                result = parentCategoryPattern.Name + " -> " + result;
                parentCategoryPattern = parentCategoryPattern.ParentCategory;
            }
            return result;
        }

        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            CCategoryPattern catgegoryPattern = patternToBeRemoved as CCategoryPattern;
            if (catgegoryPattern != null && _category != null && catgegoryPattern == _category)
                _category = null;
            CDiskPattern diskPattern = patternToBeRemoved as CDiskPattern;
            if (diskPattern != null)
            {
                // Assigning the same list back through the setter rebuilds DiskPatternIds, so the
                // removed disk's id also disappears.
                var list = Disks;
                list.Remove(diskPattern);
                Disks = list;
            }
        }

        private string GetImageName()
        {
            return _category == null ? null : _category.ImageName;
        }


        /// <summary>
        /// A true entry for this pattern's own Id blacklists it; a false or missing entry passes
        /// the decision to the category, which reads only its own entry. Example: {7: false, 3:
        /// true} with Id 7 and category Id 3 returns true.
        /// </summary>
        public bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds)
        {
            if (ignoredPatternIds == null)
                return false;
            if(ignoredPatternIds.Keys.Contains(Id) && ignoredPatternIds[Id]) // Dieses Pattern ist in der ingnore liste
                return true;

            return Category != null && (ignoredPatternIds.Count != 0 //hat ignore liste Inhalt?
                && (Category.IsBlacklisted(ignoredPatternIds)));   // oder ist DIE KATEGORIE in der Ignorierenliste
        }

        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
            // With no list every pattern passes; otherwise the category or one of its ancestors
            // must be listed. A null Category raises inside the try, and the catch returns true.
            try
            {
                if (onlySearchThesePatterns == null)
                    return true;
                if (Category.IsWhitelisted(onlySearchThesePatterns))
                    return true;
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Without a category the requirement counts as not met, while a category with an empty
        /// check string passes.
        /// </summary>
        public bool IsNeededKeyOrFileStringExisting()
        {
            return Category != null && Category.IsNeededKeyOrFileStringExisting();
        }
    }
}
