/*
 * Parses INI text into root-level Parameters (settings before any section header) and named
 * Sections, each a dictionary of IniParameter keyed by exact, case-sensitive key. While reading,
 * the constructor keeps a current dictionary that switches at each section header, so settings
 * land in the section above them. The indexers read and create values by section and key.
 * ConvertToString writes only the sections back out, escaping each value so Unescape can read it
 * back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ChuckCore.Perform;


namespace ChuckCore.Helpers.IniFiles.IniFileParser
{
	public class IniFile
	{
		#region Private constants

		/// <summary>
		/// Key is letters, digits, '_', '-' or spaces, the separator is '=' or ':', the value is
		/// optional and may contain escaped '=' or ':', and an unescaped '#' or ';' starts a
		/// trailing comment: "name = foo ; note" gives Key "name", Value "foo".
		/// </summary>
		private const string INI_SETTING_PATTERN =
			@"^\s*(?<Key>([A-Za-z0-9_-]|\s)+?)\s*[=:]\s*(?<Value>[^\s#;=]+?((?<=\\)[=:]|[^=])*?)?\s*((?<!\\)[#;].*)?$"
			;

		#endregion

		#region Public properties

		/// <summary>
		/// Kompletter Pfad zur INI-Datei.
		/// </summary>
		public string FilePath { get; set; }

		/// <summary>
		/// Sections.
		/// </summary>
		public IniSections Sections { get; set; }

		/// <summary>
		/// Settings.
		/// </summary>
		public IniParameters Parameters { get; set; }


		#endregion

		#region Constructors/Destructors

		public IniFile()
		{
			Sections = new IniSections();
			Parameters = new IniParameters();
			FilePath = "";
		}

		/// <summary>
		/// Reads the file as UTF-8 lines and parses them with the line-based constructor.
		/// </summary>
		public IniFile(string filePath)
			: this(File.ReadAllLines(filePath, Encoding.UTF8))
		{
		}

		/// <summary>
		/// Setting lines are tried first, then section headers; blank and comment lines are
		/// skipped, and anything else is logged through ActionPerformer.Log, which must be set.
		/// </summary>
		public IniFile(IEnumerable<string> iniLines)
			: this()
		{
			var currentParameters = Parameters;
			// keeping the original line makes it possible to keep the original file content for lines which were not changed
			var backupRegex = new Regex(INI_SETTING_PATTERN, RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
			long lineNumber = 0;
			foreach (var currentLine in iniLines)
			{
				var backupMatch = backupRegex.Match(currentLine);
				var sectionMatch = Regex.Match(currentLine, @"^\s*\[(?<Name>[^\[\]]+)\]\s*([#;].*)?$");
				var commentLine = Regex.IsMatch(currentLine, @"^\s*([#;].*)?$");
				if (backupMatch.Success)
				{
					var key = backupMatch.Groups["Key"].Value;
					var value = Unescape(backupMatch.Groups["Value"].Value);

					// A repeated key only takes the new value, keeping the first OriginalLine and
					// LineNumber.
					if (currentParameters.ContainsKey(key))
					{
						currentParameters[key].ParameterValue = value;
					}
					else
					{
						var set = new IniParameter(key, value, currentLine, lineNumber);
						currentParameters.Add(key, set);
					}
				}
				else if (sectionMatch.Success)
				{
					// new section -> last section will receive no more settings
					if (Sections.ContainsKey(sectionMatch.Groups["Name"].Value))
					{
						currentParameters = Sections[sectionMatch.Groups["Name"].Value].Parameters;
					}
					else
					{
						var s = new IniSection(sectionMatch.Groups["Name"].Value);
						currentParameters = s.Parameters;
						Sections.Add(s);
					}
				}
				else if (!commentLine)
				{
					//no setting, e.g. typo
					ActionPerformer.Log.LogErrorMessage("Obrotia.PluginsFramework.INI.IniFileParser.IniFile.IniFile()" + string.Format("Cannot match Line:{0}", currentLine));
				}
				// Counts every line, comments included, from zero.
				lineNumber++;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Indexer, um auf alle Daten direkt zugreifen zu können, indem man z.B.
		/// einfach schreibt: iniFile["Abschnittsname", "Schlüssel"] = "Einstellung";
		/// </summary>
		public string this[string sectionName, string key]
		{
			get
			{
				// Returns null when either the section or the key is missing.
				if (Sections.ContainsKey(sectionName) && Sections[sectionName].Parameters.ContainsKey(key))
				{
					return Sections[sectionName].Parameters[key].ToString();
				}
				return null;
			}
			set
			{
				// Creates the section or the key as needed; parameters made here get an empty
				// OriginalLine and LineNumber -1.
				if (Sections.ContainsKey(sectionName))
				{
					var settings = Sections[sectionName].Parameters;
					if (settings.ContainsKey(key))
					{
						settings[key].ParameterValue = value;
					}
					else
					{
						settings.Add(key, new IniParameter(key, value));
					}
				}
				else
				{
					var s = new IniSection(sectionName);
					s.Parameters.Add(key, new IniParameter(key, value));
					Sections.Add(s);
				}
			}
		}

		public string this[string key]
		{
			// Same lookup and creation rules as the section indexer, applied to the root-level
			// Parameters.
			get
			{
				if (Parameters.ContainsKey(key))
				{
					return Parameters[key].ToString();
				}
				return null;
			}
			set
			{
				if (Parameters.ContainsKey(key))
				{
					Parameters[key].ParameterValue = value;
				}
				else
				{
					Parameters.Add(key, new IniParameter(key, value));
				}
			}
		}

		/// <summary>
		/// Backslash-prefixes '#', ';', ':', '\\' and '=' and writes CR, LF and tab as \r, \n and
		/// \t: "a=b;c" becomes "a\\=b\\;c".
		/// </summary>
		private static string Escape(string value)
		{
			var replace = "[#;:\\\\=\\t\\r\\n]";
			MatchEvaluator evaluator = m =>
			{
				var val = m.Value;
				if (val == "\r") return @"\r";
				if (val == "\n") return @"\n";
				if (val == "\t") return @"\t";
				return @"\" + val;
			};
			return Regex.Replace(value, replace, evaluator);
		}

		/// <summary>
		/// Inverse of Escape: "a\\=b\\;c" becomes "a=b;c" again, and "\\n" becomes a line feed.
		/// </summary>
		private static string Unescape(string value)
		{
			var replace = @"\\([#;:\\=trn])";
			MatchEvaluator evaluator = m =>
			{
				var val = m.Groups[1].Value;
				if (val == "r")
				{
					return "\r";
				}
				if (val == "n")
				{
					return "\n";
				}
				if (val == "t")
				{
					return "\t";
				}
				return val;
			};
			return Regex.Replace(value, replace, evaluator);
		}

		/// <summary>
		/// Returns the IniFile as a string
		/// </summary>
		/// <returns></returns>
		public string ConvertToString()
		{
			// Sections appear in dictionary enumeration order, each as "[name]" followed by
			// "key=value" lines ending in CRLF; null values are written as empty, and OriginalLine
			// is not used.
			var fileBuilder = new StringBuilder();

			foreach (var sec in Sections)
			{
				fileBuilder.Append(ParseSection(sec.Value));
			}

			return fileBuilder.ToString();
		}

		private StringBuilder ParseSection(IniSection section)
		{
			var secbuilder = new StringBuilder();

			secbuilder.Append('[');
			secbuilder.Append(section.SectionName);
			secbuilder.Append("]\r\n");
			foreach (var p in section.Parameters)
			{
				secbuilder.Append(ParseIniParameter(p.Value));
			}

			return secbuilder;
		}

		private StringBuilder ParseIniParameter(IniParameter iniParameter)
		{
			var builder = new StringBuilder();
			builder.Append(iniParameter.ParameterKey);
			builder.Append("=");
			builder.Append(Escape(iniParameter.ParameterValue ?? ""));

			builder.Append("\r\n");
			return builder;
		}
		#endregion
	}
}
