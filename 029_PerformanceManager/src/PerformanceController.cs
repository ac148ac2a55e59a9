/*
 * Gathers performance entries from the per-category managers. GetPerformanceEntries walks every
 * PerformanceCategory, creates a fresh manager for each and concatenates their lists. The lookups
 * by name and by enum value are built on those per-category managers. No manager or entry is
 * cached, so each call builds new entries, opens the registry keys again and reads the resources
 * again.
 */
using System.Collections.Generic;
using System.Linq;

using AbLog.Interfaces;

using PerformanceManager.Enums;
using PerformanceManager.Interfaces;
using PerformanceManager.Manager;

namespace PerformanceManager
{
    public class PerformanceController
    {
        #region Private Fields

        private IAbLog log;

        #endregion Private Fields

        #region Public Constructors

        public PerformanceController(IAbLog log)
        {
            this.log = log;
        }

        #endregion Public Constructors

        #region Public Methods

        public List<IPerformanceEntry> GetPerformanceEntries()
        {
            List<IPerformanceEntry> result = new List<IPerformanceEntry>();
            var vals = System.Enum.GetNames(typeof(PerformanceCategory));
            foreach (var name in vals)
            {
                PerformanceCategory val = (PerformanceCategory)System.Enum.Parse(typeof(PerformanceCategory), name);
                // A null or empty list is skipped.
                var list = GetPerformanceEntries(val);
                if (list != null && list.Count > 0)
                {
                    // GetPerformanceEntries(val) is called again here, so each non-empty
                    // category's manager and entries are created twice.
                    result.AddRange(GetPerformanceEntries(val));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the whole list on every call and returns the first entry whose localized Name
        /// equals name exactly, or null when none matches.
        /// </summary>
        public IPerformanceEntry GetPerformanceEntry(string name)
        {
            List<IPerformanceEntry> entries = GetPerformanceEntries();
            IPerformanceEntry result = null;
            var filtered = entries.Where(e => e.Name.Equals(name));
            if (filtered.Count() > 0)
                result = filtered.First();
            return result;
        }

        public List<IPerformanceEntry> GetPerformanceEntries(PerformanceCategory categoryEnum)
        {
            // Each call creates a new manager. A category without a case returns null, which the
            // loop above treats like an empty list.
            switch (categoryEnum)
            {
                case PerformanceCategory.SystemStart: return new SystemStartPerformanceManager(log).getPerformanceEntryList();
                case PerformanceCategory.System: return new SystemPerformanceManager(log).getPerformanceEntryList();
                case PerformanceCategory.NTFS: return new NTFSPerformanceManager(log).getPerformanceEntryList();
                case PerformanceCategory.Memory: return new MemoryPerformanceManager(log).getPerformanceEntryList();
                case PerformanceCategory.Network: return new NetworkPerformanceManager(log).getPerformanceEntryList();
                case PerformanceCategory.Visualization: return new VisualEffectsPerformanceManager(log).getPerformanceEntryList();
            }
            return null;
        }

        public IPerformanceEntry GetPerformanceEntry<T>(PerformanceCategory category, T enumValue)
        {
            IPerformanceManager manager = null;
            // Returns null when T is not an enum. Visualization has no case here, so that category
            // also yields null.
            if (typeof(T).IsEnum)
            {
                switch (category)
                {
                    case PerformanceCategory.SystemStart: manager = new SystemStartPerformanceManager(log); break;
                    case PerformanceCategory.System: manager = new SystemPerformanceManager(log); break;
                    case PerformanceCategory.NTFS: manager = new NTFSPerformanceManager(log); break;
                    case PerformanceCategory.Memory: manager = new MemoryPerformanceManager(log); break;
                    case PerformanceCategory.Network: manager = new NetworkPerformanceManager(log); break;
                }
                if (manager == null)
                    return null;
                // The manager itself returns null when T is not its own enum type, so an enum from
                // a different category gives null.
                return manager.getPerformanceEntry<T>(enumValue);
            }
            return null;
        }

        #endregion Public Methods
    }
}
