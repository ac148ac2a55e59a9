/*
 * Lists every file under a directory recursively as full paths without the Windows long-path
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZetaLongPaths;
using System.IO;

namespace Backup
{
	public static class FileSystemHelper
	{
		public const String Prefix = @"\\?\"; // Windows Long-Path Prefix

		public static List<String> GetAllFiles(String directory)
		{
			List<String> list = new List<string>();
			list.AddRange(from x in ZlpIOHelper.GetFiles(directory, SearchOption.AllDirectories) select x.FullName);
			for (int i = 0; i < list.Count; i++)
			{
				// For example, "\\?\C:\a.txt" becomes "C:\a.txt" by dropping the four prefix
				// characters.
				if (list[i].StartsWith(Prefix))
				{
					list[i] = list[i].Substring(4);
				}
			}
			return list;
		}
	}
}
