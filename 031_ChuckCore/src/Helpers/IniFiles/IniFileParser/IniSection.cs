namespace ChuckCore.Helpers.IniFiles.IniFileParser
{
	/// <summary>
	/// LineNumber stays 0 when the one-argument constructor is used, which is the one the parser
	/// calls.
	/// </summary>
	public class IniSection
	{
		#region Public properties

		/// <summary>
		/// Settings dieses Abschnitts.
		/// </summary>
		public IniParameters Parameters { get; set; }

		/// <summary>
		/// Name of section (between [ and ])
		/// </summary>
		public string SectionName { get; set; }

		/// <summary>
		/// number of the line of the first occure of this section SectionName in the file
		/// </summary>
		public long LineNumber { get; set; }

		#endregion

		#region Constructors

		public IniSection(string sectionName)
		{
			SectionName = sectionName;
			Parameters = new IniParameters();
		}

		public IniSection(string sectionName, long lineNumber)
		{
			SectionName = sectionName;
			LineNumber = lineNumber;
			Parameters = new IniParameters();
		}

		#endregion
	}
}
