using System;
using System.Collections.Generic;
using System.Linq;

namespace ChuckCore.Helpers.IniFiles.IniFileParser
{
	/// <summary>
	/// A dictionary containing IniParameter. Key is the name of the parameter, e.g. INI file:
	/// <br />a=1
	/// <br />keyA=valueA
	/// <br />keyB=valueB
	/// <br />b=4
	/// <br />
	/// parameter keyA = "keyA", parameter keyB = "keyB"
	/// </summary>
	public class IniParameters : Dictionary<string, IniParameter>
	{
		/// <summary>
		/// Hinzufügen. If a key with this value already exists, the entry is overwritten.
		/// </summary> 
		/// <param name="key">Key</param> 
		/// <param name="iniParameter">Value</param>
		public void Add(string key, IniParameter iniParameter)
		{
			// Unlike Dictionary.Add, a duplicate key replaces the stored entry instead of
			// throwing, and the old OriginalLine and LineNumber are lost.
			if (base.ContainsKey(key))
			{
				base[key] = iniParameter;
			}
			else
			{
				base.Add(key, iniParameter);
			}
		}

		/// <summary>
		/// This hides the base member and behaves the same, but it is chosen only when the static
		/// type is IniParameters.
		/// </summary>
		public new bool ContainsKey(string key)
		{
			return base.ContainsKey(key);
		}

		public new IniParameter this[string key]
		{
			get { return base[key]; }
			set { base[key] = value; }
		}

		public string GetExistingKey(string iniValueName)
		{
			// Finds the stored spelling of a key, ignoring case, or returns null if there is none.
			return Keys.FirstOrDefault(key => key.Equals(iniValueName, StringComparison.CurrentCultureIgnoreCase));
		}
	}
}
