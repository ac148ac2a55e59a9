using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ChuckCore.Model.Datatypes;
using ChuckCore.Model.Enums;
using Microsoft.Win32;

namespace ChuckCore.Model.Patterns
{
    public class CRegistryPattern : CPattern
    {
        /// <summary>
        /// Registry Erweiterung
        /// </summary>
        private CCategoryPattern _category;

        private CRegistryKeyRegex _registryKeyRegex;

        public CRegistryKeyRegex RegistryKeyRegex { get { return _registryKeyRegex; } set { _registryKeyRegex = value; } }
        /// <summary>
        /// Der Name des Values
        /// </summary>
        public string RegistryValueName { get; set; }
        /// <summary>
        /// Gibt an ob ein Registry value erwartet wird, false wenn es zu zu prüfen gilt
        /// ob ein Key im Registry vorhanden ist
        /// </summary>
        public bool IsRegistryValue { get; set; }

        //Kategoriemapping
        [XmlIgnore]
        public RegistryHiveTypes RegistryHive
        {
            get { return _registryKeyRegex.Hive; }
        }

        [XmlIgnore]
        public CCategoryPattern Category
        {
            get { return _category; }
            set
            {
                _category = value;
                CategoryId = value == null ? long.MinValue : value.Id;
            }
        }

        public long CategoryId { get; set; }
        ///<summary>
        ///Konstruktor der die Kernelemtene setzt
        ///</summary>
        ///<param name="patternName">Bezeichner des Pattern für die Anzeige (wird nichtmehr verwendet) </param>
        ///<param name="registryKey">Verweist auf den gewünschten Hive Registry</param>
        ///<param name="registryValueName">Verweist auf den Registry Value, wenn leer wird lediglich auf den Registry Key überprüft</param>
        public CRegistryPattern(string patternName, CRegistryKeyRegex registryKey, string registryValueName = null) :
            base(patternName, PatternType.REGISTRY_VALUE)
        {
            _registryKeyRegex = registryKey;
            // Null value name is stored as empty; IsRegistryValue is true only for a non-empty
            // name.
            RegistryValueName = (registryValueName != null) ? registryValueName : "";
            IsRegistryValue = (!String.IsNullOrEmpty(registryValueName));
        }

        public CRegistryPattern()
            : base(PatternType.REGISTRY_VALUE)
        {
        }

        public override string ToString()
        {
            // Inserts a backslash between hive and key only when the key lacks one, e.g. HKCU +
            // "Software" gives "HKCU\Software".
            string result = _registryKeyRegex.Hive + (_registryKeyRegex.KeyRegex.StartsWith("\\") ? _registryKeyRegex.KeyRegex : "\\" + _registryKeyRegex.KeyRegex);
            if (String.IsNullOrEmpty(RegistryValueName) == false)
            {
                result += "|" + RegistryValueName;
            }
            return result;
        }

        /// <summary>
        /// Clears the field directly, so CategoryId keeps the old id.
        /// </summary>
        public override void RemoveReferences(CPattern patternToBeRemoved)
        {
            //category
            CCategoryPattern catgegoryPattern = patternToBeRemoved as CCategoryPattern;
            if (catgegoryPattern != null && Category != null && catgegoryPattern == Category)
            {
                _category = null;
            }
        }

        /// <summary>
        /// Ließt den Key Value des Registry Pattern
        /// </summary>
        /// <returns>Key Value as string</returns>
        /// <exception cref="Exception">Es wurde kein Pfad angegeben?</exception>
        public string GetKeyValue()
        {
            RegistryKey keyToBeOpened = RegistryKeyRegex.GetKey(false, false);
            if (keyToBeOpened == null)
            {
                return null;
            }

            if (RegistryValueName != null && String.IsNullOrEmpty(RegistryValueName) == false)
            {
                object registeryResult = keyToBeOpened.GetValue(RegistryValueName);
                return registeryResult == null ? null : registeryResult.ToString();
            }
            throw new Exception("Registry Pattern has no key value.");
        }

        /// <summary>
        /// A true entry for this pattern blacklists it directly, as for directory and file patterns;
        /// otherwise the category decides, and without one the pattern is not blacklisted.
        /// </summary>
        public bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds)
        {
            if (ignoredPatternIds == null)
                return false;
            if (ignoredPatternIds.Keys.Contains(Id) && ignoredPatternIds[Id])
                return true;
            return Category != null && (ignoredPatternIds.Count != 0 //hat ignore liste Inhalt?
                && (Category.IsBlacklisted(ignoredPatternIds)));   // oder ist DIE KATEGORIE in der Ignorierenliste
        }

        /// <summary>
        /// A missing category throws inside the try and so counts as whitelisted.
        /// </summary>
        public bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns)
        {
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

        public bool IsNeededKeyOrFileStringExisting()
        {
            return Category != null && Category.IsNeededKeyOrFileStringExisting();
        }
    }
}
