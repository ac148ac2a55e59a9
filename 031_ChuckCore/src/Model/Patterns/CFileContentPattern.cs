using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ChuckCore.Model.Enums;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Kernelement der WGO
    /// </summary>
    public class CFileContentPattern : CPattern
    {
        private CFilePattern _parentFilePattern;
        /// <summary>
        /// Holds long.MinValue when no parent is set, so the link can be restored from the id after
        /// XML load.
        /// </summary>
        public long ParentFilePatternId;
        ///<param name="name">Beschreibung des Musters</param>
        ///<param name="filePattern">CFilePattern auf das sich das Muster bezieht</param>
        ///<param name="regex">Regex der Datei</param>
        ///<param name="regexReplacement">Ersazstring für Textersetzung</param>
        ///<param name="invertRegex">Invertiert das Regex</param>
        ///<param name="replaceRegexAction">Gibt an welche Aktion bei Ersetzung gemacht werden soll</param>
        ///<param name="contentRegexReplacedGroup">Welcher RegexGruppe wird ersetzt</param>
        public CFileContentPattern(string name, CFilePattern filePattern, string regex, string regexReplacement, bool invertRegex, Action replaceRegexAction, int contentRegexReplacedGroup, RegexFileInterpreterType regexType)
            : base(name, PatternType.FILE_CONTENT)
        {
            ParentFilePattern = filePattern;
            ContentRegex = regex;
            ContentRegexReplacement = regexReplacement;
            InvertRegex = invertRegex;
            ReplaceRegexAction = replaceRegexAction;
            ContentRegexReplacedGroup = contentRegexReplacedGroup;
            RegexType = regexType;
            // A file pattern with content patterns attached is marked as not deletable;
            // filePattern must not be null here.
            filePattern.DeletePrevented = true;
        }

        public CFileContentPattern()
        {
        }

        /// <summary>
        /// Not serialized; ParentFilePatternId carries the link instead.
        /// </summary>
        [XmlIgnore]
        public CFilePattern ParentFilePattern
        {
            get { return _parentFilePattern; }
            set
            {
                _parentFilePattern = value;
                // Setting null does not clear DeletePrevented on the previous parent.
                ParentFilePatternId = value == null ? long.MinValue : value.Id;
                if (value != null)
                    ParentFilePattern.DeletePrevented = true;
            }
        }

        /// <summary>
        /// Regulärer Ausdruck der die Datei filtert
        /// </summary>
        public string ContentRegex { get; set; }
        /// <summary>
        /// Ersatz der reguläre Ausdruck wird ersetzt
        /// </summary>
        public string ContentRegexReplacement { get; set; }
        /// <summary>
        /// Invertiert den regulären Ausdruck, wenn true dann wird der Reguläre ausdruck nicht gefunden
        /// </summary>
        public bool InvertRegex { get; set; }
        /// <summary>
        /// Gibt die Aktion an die ausgeführt wird wenn eine Ersetzung gefunden wurde, Muster gefunden AND Regulärer Ausdruck gefunden
        /// </summary>
        public Action ReplaceRegexAction { get; set; }
        /// <summary>
        /// Gibt die Regex Gruppe an die ersetzt wird, -1 wird wenn der ganze reguläre Ausdruck ersetzt wird
        /// </summary>
        public int ContentRegexReplacedGroup { get; set; }
        /// <summary>
        /// Behandlungsart der Datei
        /// </summary>
        public RegexFileInterpreterType RegexType { get; set; }

        /// <summary>
        /// Only drops the parent link when the removed pattern is that exact file pattern instance.
        /// </summary>
        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            // parent file pattern
            CFilePattern filePattern = patternToBeRemoved as CFilePattern;
            if (ParentFilePattern != null && filePattern != null && ParentFilePattern == filePattern)
                ParentFilePattern = null;
        }

        /// <summary>
        /// Determines, wether this file content pattern is indirectly (by parent pattern) blacklisted
        /// </summary>
        /// <param name="ignoredPatternIds">patterns to be ignored</param>
        /// <returns>
        /// true if this file content is indirectly blacklisted;
        /// false otherwise
        /// </returns>
        public bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds)
        {
            if (ignoredPatternIds == null)
                return false;
            if (ignoredPatternIds.Count() == 0)
                return false;
            if (ignoredPatternIds.Keys.Contains(this.Id)) //diese Kategorie ist angegeben!
                return ignoredPatternIds[this.Id];
            if (ParentFilePattern != null && ParentFilePattern.IsBlacklisted(ignoredPatternIds)) //parent ist angegeben!
                return true;
            return false;
        }

        /// <summary>
        /// Null list means no restriction. Any exception, such as a missing parent, counts as
        /// whitelisted.
        /// </summary>
        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
            try
            {
                if (onlySearchThesePatterns == null)
                    return true;
                if (_parentFilePattern.IsWhitelisted(onlySearchThesePatterns))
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
