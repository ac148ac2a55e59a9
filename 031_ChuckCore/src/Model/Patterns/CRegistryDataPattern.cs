using System.Collections.Generic;
using System.Xml.Serialization;
using ChuckCore.Model.Enums;
using Microsoft.Win32;

namespace ChuckCore.Model.Patterns
{
    /// <summary>
    /// Kernelement der WGO
    /// </summary>
    public class CRegistryDataPattern : CPattern
    {
        private CRegistryPattern _parentRegistryPattern;

        /// <summary>
        /// die parent registry id
        /// </summary>
        public long ParentRegistryPatternId;

        ///<param name="name">Beschreibung des Musters</param>
        ///<param name="parentRegistryKey">der Parentkey der Datei</param>
        ///<param name="dataType"> den Datentyp</param>
        ///<param name="actionWhenToPerform"> die Aktion angeben die bei vorhandensein gewünscht ist</param>
        ///<param name="invertSearch">Invertiert die Suche</param>
        ///<param name="requiredIdsBeforeExecuting">(AND) Welche StateId am System benötigt wird um Aktion auszuführen</param>
        ///<param name="requiredIdsBeforeExecutingInverse">(NOT) Welche StateId am System NICHT Vorhanden sein darf um Aktion auszuführen</param>
        public CRegistryDataPattern(string name, CRegistryPattern parentRegistryKey, RegistryValueKind dataType, Action actionWhenToPerform, string dataToBeChecked, string dataToBeSet, bool createKeyAndDataIfItDoesntExist, bool invertSearch, List<long> requiredIdsBeforeExecuting, List<long> requiredIdsBeforeExecutingInverse)
            : base(name, PatternType.REGISTRY_DATA)
        {
            ParentRegistryKey = parentRegistryKey;
            DataType = dataType;
            ActionWhenToPeroform = actionWhenToPerform;
            DataToBeCheckedFor = dataToBeChecked;
            DataToBeSet = dataToBeSet;
            CreateKeyIfItDoesntExist = createKeyAndDataIfItDoesntExist;
            InvertSearch = invertSearch;
            // The lists are stored by reference, not copied.
            ReqiredStateIdsBeforeExecuting = requiredIdsBeforeExecuting;
            ReqiredStateIdsInverseBeforeExecuting = requiredIdsBeforeExecutingInverse;
        }

        public CRegistryDataPattern()
        {
        }

        public CRegistryDataPattern(string name) : base(name, PatternType.REGISTRY_DATA)
        {
        }

        /// <summary>
        /// Registry Pattern das den Parent Pfad Angibt in dem der Data vorhanden sein muss
        /// </summary>
        [XmlIgnore]
        public CRegistryPattern ParentRegistryKey
        {
            get { return _parentRegistryPattern; }
            set
            {
                _parentRegistryPattern = value;
                // long.MinValue marks a missing parent so the id stays usable after XML load.
                ParentRegistryPatternId = value == null ? long.MinValue : value.Id;
            }
        }

        /// <summary>
        /// Den Datentyp des Data
        /// </summary>
        public RegistryValueKind DataType { get; set; }
        /// <summary>
        /// Der Wert bzw der Data der im Registry verändert werden soll
        /// </summary>
        public string DataToBeSet { get; set; }
        /// <summary>
        /// Der Data zum vergleichen, Regulären Ausdruck ist hier möglich!
        /// </summary>
        public string DataToBeCheckedFor { get; set; }
        /// <summary>
        /// Die was bei Erfolg gemacht werden soll, Alarmvorgang auslösen, löschen, setzen ...
        /// </summary>
        public Action ActionWhenToPeroform { get; set; }
        /// <summary>
        /// Wenn der Key addressiert wird und der vorgeschrieben Key nicht vorhanden ist, wird dieser angelegt
        /// und der Data wird in Ihn eingetragen
        /// </summary>
        public bool CreateKeyIfItDoesntExist { get; set; }
        /// <summary>
        /// Argument der nach Vorhandensheit sucht muss inv. False sein
        /// </summary>
        public bool InvertSearch { get; set; }
        /// <summary>
        /// Eine Liste an PatternsIds die Vor dem Ausführen einer Aktion vorhernaden sein müssen
        /// </summary>
        public List<long> ReqiredStateIdsBeforeExecuting { get; set; }
        /// <summary>
        /// Eine Liste an PatternsIds die Vor dem Ausführen einer Aktion NICHT vorhernaden sein dürfen
        /// </summary>
        public List<long> ReqiredStateIdsInverseBeforeExecuting { get; set; }

        /// <summary>
        /// Clears the parent only if the removed pattern is that same registry pattern instance.
        /// </summary>
        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            // parent registry key
            CRegistryPattern registryPattern = patternToBeRemoved as CRegistryPattern;
            if (ParentRegistryKey != null && registryPattern != null && ParentRegistryKey == registryPattern)
                ParentRegistryKey = null;
        }

        /// <summary>
        /// Delegates to the parent key; a null parent throws inside the try and so yields true.
        /// </summary>
        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
            try
            {
                return ParentRegistryKey.IsWhitelisted(onlySearchThesePatterns);
            }
            catch
            {
                return true;
            }
        }
    }
}
