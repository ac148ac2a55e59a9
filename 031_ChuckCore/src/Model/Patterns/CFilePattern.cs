using System;
using System.Collections.Generic;
using System.Linq;
using ChuckCore.Model.Enums;
using ChuckCore.Model.Interfaces;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Dieses Pattern prüft nach bestimmten Kriterien, ob eine gefundene Datei hinzugefügt wird
    /// </summary>
    public class CFilePattern : CPattern, IFilePattern
    {
        #region Constructor
        /// <summary>
        /// ParentDirectories is assigned through its setter so ParentDirectoryIds is rebuilt from
        /// the given directories; a null list throws there.
        /// </summary>
        public CFilePattern(string patternName, List<CDirectoryPattern> parentDirectories, List<String> fileRegexeses)
            : base(patternName, PatternType.FILE)
        {
            ParentDirectories = parentDirectories;
            FileRegexes = fileRegexeses;
        }

        /// <summary>
        /// Parameterless constructor for XML deserialization; it assigns no Id, so Id stays 0 until
        /// the serialized value is read.
        /// </summary>
        public CFilePattern()
            : base(PatternType.FILE)
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Ab wann eine Datei gefunden werden soll (in Ticks)
        /// </summary>
        public long MinAgeInTicks { get; set; }

        /// <summary>
        /// Gibt an, dass die Dateien, welche mit dieser Regex gefunden werden, nach dem Löschen nicht mehr in den Papierkorb gelangen
        /// </summary>
        public bool DeletePrevented { get; set; }

        /// <summary>
        /// Gibt an, in welchen Ordnern man nach Dateien suchen soll /Ordnern, welche diese mit dieser regex validieren
        /// Zu jedem Ordner können noch Dateiregexe hinzugefügt werden
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<CDirectoryPattern> ParentDirectories
        {
            get {
                return _directories;
            }
            set {
                // The id list is cleared and refilled on every assignment, so it always mirrors
                // the assigned list, with duplicate ids stored only once.
                ParentDirectoryIds.Clear();
                _directories = value;
                foreach (var cDirectoryPattern in value) {
                    if (!ParentDirectoryIds.Contains(cDirectoryPattern.Id))
                        ParentDirectoryIds.Add(cDirectoryPattern.Id);
                }
            }
        }
        private List<CDirectoryPattern> _directories = new List<CDirectoryPattern>();
        /// <summary>
        /// ParentDirectories is not serialized; this id list is what survives XML and has to be
        /// turned back into directory objects after loading.
        /// </summary>
        public List<long> ParentDirectoryIds {
            get {
                return _parentDirectoryIds;
            }
            set {
                _parentDirectoryIds = value;
            }
        }
        private List<long> _parentDirectoryIds = new List<long>();
        /// <summary>
        /// Gibt an, welche Dateien gefunden werden sollen, wenn diese mit diesen regexen validiert werden können
        /// </summary>
        public List<string> FileRegexes = new List<string>();
        #endregion

        public void AddParentDir(CDirectoryPattern dirPattern)
        {
            // Reference equality: a different object with the same Id is still added, but its Id
            // is not stored twice.
            if (_directories.Contains(dirPattern)) return;
            _directories.Add(dirPattern);
            if (!_parentDirectoryIds.Contains(dirPattern.Id))
                _parentDirectoryIds.Add(dirPattern.Id);
        }

        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            var cDirectoryPattern = patternToBeRemoved as CDirectoryPattern;
            if (cDirectoryPattern != null) {
                // This is the same list instance, not a copy; it is reassigned only so the setter
                // rebuilds ParentDirectoryIds.
                List<CDirectoryPattern> newParentDirectories = ParentDirectories;
                newParentDirectories.Remove(cDirectoryPattern);
                ParentDirectories = newParentDirectories;
            }
        }
        #region Tostring

        public override string ToString()
        {
            return Name;
        }

        #endregion // Tostring
        /// <summary>
        /// An explicit entry for this pattern wins; otherwise the pattern is blacklisted if any
        /// parent directory is, and a null or empty dictionary means nothing is blacklisted.
        /// </summary>
        public bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds)
        {
            if (ignoredPatternIds == null) return false;
            if (ignoredPatternIds.Keys.Contains(Id)) return ignoredPatternIds[Id];
            if (ignoredPatternIds.Count == 0) return false;
            return ParentDirectories.Any((cDirectoryPattern => cDirectoryPattern.IsBlacklisted(ignoredPatternIds)));
        }

        /// <summary>
        /// A null list means no restriction; any exception while checking is also treated as
        /// whitelisted, and no parent directories gives false.
        /// </summary>
        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
            try {
                if (onlySearchThesePatterns == null) return true;
                return (ParentDirectories.Any((cDirectoryPattern => cDirectoryPattern.IsWhitelisted(onlySearchThesePatterns))));
            } catch {
                return true;
            }
        }

        public bool IsNeededKeyOrFileStringExisting()
        {
            return ParentDirectories.Any(cDirectoryPattern => cDirectoryPattern.IsNeededKeyOrFileStringExisting());
        }
    }
}
