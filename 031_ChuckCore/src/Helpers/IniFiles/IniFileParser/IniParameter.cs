/*
 * Holds one key/value pair together with the source line and zero-based line number it was parsed
 * from, or an empty line and -1 when created in code; ToString returns the value, which is what
 * the IniFile indexers hand back.
 */
namespace ChuckCore.Helpers.IniFiles.IniFileParser
{
	public class IniParameter
	{
		public string ParameterKey { get; set; }
		public string ParameterValue { get; set; }
		public string OriginalLine { get; set; }
		/// <summary>
		/// number of the line in the original file
		/// </summary>
		public long LineNumber { get; set; }

		public IniParameter(string parameterKey, string parameterValue, string originalLine, long lineNumber)
		{

			ParameterKey = parameterKey;
			ParameterValue = parameterValue;
			OriginalLine = originalLine;
			LineNumber = lineNumber;
		}
		public IniParameter(string parameterKey, string parameterValue) : this(parameterKey, parameterValue, "", -1) { }

		public override string ToString()
		{
			return ParameterValue;
		}
	}
}
