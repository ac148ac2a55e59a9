using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ChuckCore.Helpers;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;

namespace ChuckCore.Model.Patterns
{
    public class CCategoryPattern : CPattern
    {
        #region attributes

        private CCategoryPattern _parentCategory;

        public string CheckForKeyOrFileString { get; set; }

        #endregion

        /// <summary>
        /// Dieses Attribut wird bei der Verschachtelten MUSTERERSTELLUNG angewandt geöfnet, ist das 
        /// Attribut NICHT gesetzt obwohl es öffnet werden muss, so wird die erstellung abgebrochen, ist das Attribut GESETZT obwohl es nicht öffnet werden muss
        /// so entstehet ein leeres Muster
        /// </summary>
        #region properties

        [XmlIgnore]
        public CCategoryPattern ParentCategory
        {
            get { return _parentCategory; }
            // Keeps both directions consistent: unlinks from the old parent's children and links
            // into the new one. ChildCategories of the parent must already exist.
            set
            {
                if (_parentCategory != null)
                {
                    _parentCategory.ChildCategories.Remove(this);
                }
                _parentCategory = value;
                if (_parentCategory != null)
                {
                    _parentCategory.ChildCategories.Add(this);
                }
            }
        }

        public string ImageName { get; set; }

        public List<CCategoryPattern> ChildCategories { get; set; }
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternName"> Musteranzeigename </param>
        /// <param name="parentCategory"> Eltern der Kategorie </param>
        public CCategoryPattern(string patternName, CCategoryPattern parentCategory) : base(patternName, PatternType.CATEGORY)
        {
            // The parent is linked before ChildCategories is assigned, so this object's own list
            // is null during that step.
            ParentCategory = parentCategory;
            ChildCategories = new List<CCategoryPattern>();
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternName"> Musteranzeigename </param>
        /// <param name="parentCategory"> Eltern der Kategorie </param>
        /// <param name="imageName"> Imagepfad des Images innerhalb des Images Ordner, siehe: <seealso cref="ImageName"/> </param>
        public CCategoryPattern(string patternName, CCategoryPattern parentCategory, string imageName) : base(patternName, PatternType.CATEGORY)
        {
            ParentCategory = parentCategory;
            ChildCategories = new List<CCategoryPattern>();
            ImageName = imageName;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternName"> Musteranzeigename </param>
        /// <param name="parentCategory"> Eltern der Kategorie </param>
        /// <param name="childCategories"> Kindknoten der Kategories </param>
        public CCategoryPattern(string patternName, CCategoryPattern parentCategory, List<CCategoryPattern> childCategories) : base(patternName, PatternType.CATEGORY)
        {
            ParentCategory = parentCategory;
            ChildCategories = childCategories;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patternName"> Musteranzeigename </param>
        /// <param name="parentCategory"> Eltern der Kategorie </param>
        /// <param name="childCategories"> Kindknoten der Kategories </param>
        /// <param name="imageName"> Imagepfad des Images innerhalb des Images Ordner, siehe: <seealso cref="ImageName"/> </param>
        public CCategoryPattern(string patternName, CCategoryPattern parentCategory, List<CCategoryPattern> childCategories, string imageName = null)
            : base(patternName, PatternType.CATEGORY)
        {
            ParentCategory = parentCategory;
            ChildCategories = childCategories;
            ImageName = imageName;
        }
        /// <summary>
        /// Leaves ChildCategories null; SetAsParentInChildPatterns and HasChildInTree then throw.
        /// </summary>
        public CCategoryPattern() : base(PatternType.CATEGORY)
        {
        }
        #endregion

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Name))
            {
                return Name;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Matches by Id, not by reference, through the whole subtree including this node.
        /// </summary>
        public bool HasChildInTree(CCategoryPattern cCategoryPattern)
        {
            return this.Id == cCategoryPattern.Id || ChildCategories.Any(categoryPattern => categoryPattern.HasChildInTree(cCategoryPattern));
        }
        /// <summary>
        /// Sets the field directly to rebuild parent links without touching the children lists,
        /// e.g. after XML load.
        /// </summary>
        public void SetAsParentInChildPatterns()
        {
            foreach (CCategoryPattern cCategoryPattern in ChildCategories)
            {
                cCategoryPattern._parentCategory = this;
            }
        }

        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            CCategoryPattern category = patternToBeRemoved as CCategoryPattern;
            if (category == null)
                return;
            if (ChildCategories != null)
                ChildCategories.Remove(category);
            if (ParentCategory == category)
                ParentCategory = null;
        }

        /// <summary>
        /// Recursively gets all child categories
        /// </summary>
        /// <returns>A new list containing all recursive child categories</returns>
        public IEnumerable<CCategoryPattern> RecursivelyGetChildCategories()
        {
            List<CCategoryPattern> allCategoryPatterns = new List<CCategoryPattern>();

            if (ChildCategories == null)
                return allCategoryPatterns;

            if (ChildCategories.Count == 0)
                return allCategoryPatterns;

            foreach (CCategoryPattern cCategoryPattern in ChildCategories)
            {
                allCategoryPatterns.Add(cCategoryPattern);
                allCategoryPatterns.AddRange(cCategoryPattern.RecursivelyGetChildCategories());
            }

            return allCategoryPatterns;
        }

        /// <summary>
        /// Determines, wether this category pattern is blacklisted
        /// </summary>
        /// <param name="ignoredPatternIds">patterns to be ignored</param>
        /// <returns>
        /// true if this category is blacklisted;
        /// false otherwise
        /// </returns>
        public bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds)
        {
            // Throws on a null dictionary. Only this node's own entry counts; parents are not
            // consulted.
            if (ignoredPatternIds.Count() == 0)
                return false;
            if (!ignoredPatternIds.Keys.Contains(this.Id)) //diese Kategorie ist NICHT angegeben!
                return false;
            return ignoredPatternIds[this.Id];// Übergeordnete ist angegeben
        }

        /// <summary>
        /// Empty check string means no requirement. Entries are ';'-separated and lowercased; any
        /// existing path in any entry suffices; an entry whose placeholders expand to nothing
        /// is skipped.
        /// </summary>
        public bool IsNeededKeyOrFileStringExisting()
        {
            if (String.IsNullOrEmpty(CheckForKeyOrFileString))
                return true;
            string[] splittedExistingKeyOrFilenameString = CheckForKeyOrFileString.ToLowerInvariant().Split(new[] { ';' }, int.MaxValue, StringSplitOptions.RemoveEmptyEntries);
            foreach (string fileOrKeyPath in splittedExistingKeyOrFilenameString)
            {
                if (String.IsNullOrEmpty(fileOrKeyPath)) continue;
                var allPaths = FilePathHelper.ReplacePathPlaceholders(fileOrKeyPath);
                if (allPaths.Count == 0) continue;
                if (allPaths.Any(CheckFileOrRegistryKeyOk)) return true;
            }
            return false;
        }

        /// <summary>
        /// A registry key, file or directory all count; IO exceptions are treated as not existing.
        /// </summary>
        private bool CheckFileOrRegistryKeyOk(string path)
        {
            if (RegistryHives.IsKeyExisting(path))
                return true;
            try
            {
                if (System.IO.File.Exists(path))
                    return true;
            }
            catch (Exception) { }
            try
            {
                if (System.IO.Directory.Exists(path))
                    return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Walks up the parent chain until an allowed id or the root; any exception counts as
        /// whitelisted.
        /// </summary>
        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
            try
            {
                if (onlySearchThesePatterns == null)
                    return true;
                if (onlySearchThesePatterns.Contains(this.Id)) //diese Kategorie ist angegeben!
                    return true;
                if (ParentCategory == null) // root element
                    return false;
                if (ParentCategory.IsWhitelisted(onlySearchThesePatterns)) //Parent ist erlaubt!
                    return true;
                return false;
            }
            catch
            {
                return true;
            }
        }
    }
}
