/*
 * String and path helpers for the scanners: removing quotes, checking absolute file paths,
 * resolving a command or file name through PATH and PATHEXT, splitting a command line into program
 * and arguments, and ROT13. CheckPath depends on IsFileExist to decide where the program part of a
 * command line ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FenriTia {
  /// <summary>
  /// Some utility helpers for the scanners
  /// </summary>
  public static class AbScannerUtils {
    /// <summary>
    /// Replaces quotation marks with nothing
    /// </summary>
    /// <param name="path">Path to replace quotation marks</param>
    /// <returns>Path without quotation marks</returns>
    public static string ReplaceQutationMarks(this string path)
    {
      // Removes every double quote. Null, empty or whitespace-only input is returned unchanged.
      if (!string.IsNullOrWhiteSpace(path))
      {
        return path.Replace("\"", String.Empty);
      }
      return path;
    }

    public static bool IsValidFullPath(string path)
    {
      if (string.IsNullOrWhiteSpace(path))
        return false;

      Uri fullPathUri;
      // True only for an absolute file URI. For example, "C:\x\a.exe" passes, while the relative
      // "x\a.exe" or an http address fails.
      if (!Uri.TryCreate(path, UriKind.RelativeOrAbsolute, out fullPathUri))
        return false;

      return fullPathUri.IsAbsoluteUri && fullPathUri.IsFile;
    }

    public static string IsFileExist(string pathToCheck)
  {
    String resPath = null;

    String path = pathToCheck.Trim();
    // Lookup order: the trimmed path as given, then the path with environment variables expanded
    // and quotes turned into spaces, then each PATH directory. The first hit wins, and the result
    // is a full path, or null if nothing is found.
    if (File.Exists(path)) {
      resPath = path;
    }
    else {			
      String pathExpandedWeb = Environment.ExpandEnvironmentVariables(path);

      String tmpPath = pathExpandedWeb.Replace('"',' ').Trim();
      if (File.Exists(tmpPath)) {
        resPath = tmpPath;
      }
			// not found
			else
			{
				String envpath	= System.Environment.GetEnvironmentVariable("PATH");
				String envpathext	= System.Environment.GetEnvironmentVariable("PATHEXT");

				// Splits on semicolons that are not inside double quotes; the lookahead requires
				// an even number of quotes after the semicolon.
				String matcher = ";(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";

				Regex r = new Regex(matcher);
				String[] pathArray		= r.Split(envpath);
				String[] pathExtArray	= r.Split(envpathext);

				for(int i = 0 ; i < pathArray.Length ; i++) 
				{
					// Example: with PATH "C:\a;C:\b" and PATHEXT ".COM;.EXE", input "tool" checks
					// C:\a\tool, C:\a\tool.COM, C:\a\tool.EXE, then the same names under C:\b. The
					// untrimmed original input is used here.
					String file = Path.Combine( ReplaceQutationMarks(pathArray[i]), pathToCheck );

					if(File.Exists(file)) 
					{
						resPath = file;
						break;
					}
					else 
					{
						for(int j = 0 ; j < pathExtArray.Length; j++)
						{
							if(File.Exists(file+pathExtArray[j]))
							{
								resPath = file+pathExtArray[j];
								// Setting both counters to their array lengths ends both loops
								// after the first match.
								j = pathExtArray.Length;
								i = pathArray.Length;
							}
						}
					}
				}
			}
		}

		if(resPath!=null) {
			resPath = Path.GetFullPath(resPath);
		}

		return resPath;
	}


  public static string[] CheckPath(string bufferToManage)
  {
    String inputString = bufferToManage.Trim();
		String[] retCommand = null;
    /*split the input string on the base of reg expression. The quoted parameters are leaved untouched */
    String handleQuotedParameters = " (?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))";

		// Splits on spaces outside quotes, so consecutive spaces produce empty portions.
		Regex r = new Regex(handleQuotedParameters);
		String[] portions = r.Split(inputString);
		MatchCollection mc = r.Matches(inputString);

		int init = 0;
		for(int i =0; i< portions.Length; i++) {
			String item = portions[i];

			// Puts back the space the split removed after unquoted portions, so that concatenating
			// the portions rebuilds the original text. init tracks the offset into inputString.
			if(!item.EndsWith("\"")
        && init+item.Length+1 < inputString.Length 
        && inputString[init+item.Length] == ' ')
      {
				portions[i] = item + " ";
			}
			init+=portions[i].Length;
		}

		StringBuilder pathBuffer = new StringBuilder();
		for(int i = 0 ; i < portions.Length; i++) 
    {
			// Example: for "C:\Program Files\App\app.exe -x", the prefix "C:\Program " fails and
			// "C:\Program Files\App\app.exe " resolves. The result is then [full path, "-x"]. If
			// no prefix resolves, null is returned.
			pathBuffer.Append( portions[i]);

			// first check absolute path
			String res_path = IsFileExist(pathBuffer.ToString());
			if(res_path!=null) 
      {
				//found a relative path
				int empty = 0;
				//fix the bug if more items are equal (i.e.显 显 )
				for(int z=0;z<portions.Length;z++){
					portions[z]=portions[z].Trim();
					if(z > i && string.IsNullOrEmpty(portions[z])) {
						empty++;
					}
				}

				// Portions after the program that are empty once trimmed are left out of the size,
				// so the array holds the program plus only non-empty arguments.
				int residual = portions.Length-(i+1)-empty;
				/* the command line: [program][space][fixed parameters][space][variable numbers of parameter according of pid]*/
				retCommand = new String[residual+1];
				/* the program */
				retCommand[0] = res_path;
				int j = 1;
				for(int z=0;z< residual+empty ;z++){
					if(!String.IsNullOrEmpty(portions[i+z+1])) {
						retCommand[j]=portions[i+z+1];
						j++;
					}
				}
				break;
			}
		}
		return retCommand;
	}

    /// <summary>
    /// Simple ROT13 implementation
    /// </summary>
    /// <param name="text">Text to encode</param>
    /// <returns>Encoded text</returns>
    public static string Rot13(string text)
    {
      char[] charArray = text.ToCharArray();
      for (int i = 0; i < charArray.Length; i++)
      {
        int num = charArray[i];
        // Only ASCII letters move, by 13 places within their case, so 'a' becomes 'n' and 'z'
        // becomes 'm'. Applying it twice returns the original text.
        if ((num >= 0x61) && (num <= 0x7a))
        {
          if (num > 0x6d)
          {
            num -= 13;
          }
          else
          {
            num += 13;
          }
        }
        else if ((num >= 0x41) && (num <= 90))
        {
          if (num > 0x4d)
          {
            num -= 13;
          }
          else
          {
            num += 13;
          }
        }
        charArray[i] = (char)num;
      }
      return new string(charArray);
    }
  }
}
