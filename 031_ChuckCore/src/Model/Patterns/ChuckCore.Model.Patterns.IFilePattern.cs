using System.Collections.Generic;

namespace ChuckCore.Model.Patterns {
	public interface IFilePattern {
		/// <summary>
		/// should the file not be deleted: i.e. runtime patterns is set and is not part of whitelist
		/// </summary>
		bool IsWhitelisted(IEnumerable<long> onlySearchThesePatterns);
		/// <summary>
		/// should the file not be deleted: i.e. is explicitly set to false in the IgnoredPatterns dictionary
		/// </summary>
		bool IsBlacklisted(IDictionary<long, bool> ignoredPatternIds);
		/// <summary>
		/// Return true if the file match the pattern for a given key or a part of key is existing 
		/// </summary>
		/// <returns>Return true if matching </returns>
		bool IsNeededKeyOrFileStringExisting();
	}
}
