/*
 * Dictionary of sections keyed by their exact SectionName; Add throws on a duplicate name, unlike
 * IniParameters.Add, which overwrites, and GetExistingKey finds the stored name ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace ChuckCore.Helpers.IniFiles.IniFileParser
{
	/// <summary>
	/// List for sections (IniSection)
	/// </summary>
	public class IniSections : Dictionary<string, IniSection>
	{
		public void Add(IniSection section)
		{
			base.Add(section.SectionName, section);
		}

		public new bool ContainsKey(string key)
		{
			return base.ContainsKey(key);
		}

		public string GetExistingKey(string key)
		{
			return Keys.FirstOrDefault(keyFromBase => keyFromBase.Equals(key, StringComparison.CurrentCultureIgnoreCase));
		}
		public new IniSection this[string key]
		{
			get { return base[key]; }
			set { base[key] = value; }
		}
	}
}
