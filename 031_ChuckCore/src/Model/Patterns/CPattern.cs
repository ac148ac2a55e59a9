using System.Collections.Generic;
using System.Linq;
using ChuckCore.Model.Enums;

namespace ChuckCore.Model.Patterns
{
    public abstract class CPattern
    {
        private static long _minId;
        private static readonly object SyncLock = new object();
        public string Name { get; set; }


        public PatternType PatternType { get; set; }
        public long Id { get; set; }

        protected CPattern(string patternName, PatternType type)
        {
            Name = patternName;
            // Ids come from clock ticks. The lock and stepping past the last issued id when the
            // clock has not moved beyond it keep ids strictly increasing within the process, and so unique.
            Id = System.DateTime.Now.Ticks;
            PatternType = type;
            lock (SyncLock) {
                if (Id <= _minId) {
                    Id = _minId + 1;
                }
                _minId = Id;
            }
        }

        /// <summary>
        /// Leaves Id at 0; deserialization sets the stored id afterwards.
        /// </summary>
        protected CPattern(PatternType type)
        {
            PatternType = type;
        }

        protected CPattern()
        {
        }
        /// <summary>
        /// Gibt Patterns zurück, dich im Namen übereinstimmen, wobei der 
        /// Groß- und Kleinschreibung ignoriert wird
        /// </summary>
        /// <param name="cRegistryPatterns">cRegistryPatterns.</param>
        /// <returns>List&lt;CPattern&gt;.</returns>
        public static List<CPattern> GetDuplicatePatterns(IEnumerable<CPattern> cRegistryPatterns)
        {
            // The first pattern with a given name (case-insensitive) is kept; every later one with
            // that name is returned as a duplicate. For A, a, B the result is [a].
            var returnList = new List<CPattern>();
            var duplicateList = new List<CPattern>();
            foreach (var pattern in cRegistryPatterns) {
                var name = pattern.Name.ToLower();
                if (!returnList.Any((registryPatternInList => registryPatternInList.Name.ToLower().Equals(name)))) {
                    returnList.Add(pattern);
                } else {
                    duplicateList.Add(pattern);
                    System.Console.WriteLine();
                }
            }
            return duplicateList;
        }

        public abstract void RemoveReferences(CPattern patternToBeRemoved);
    }
}
