/*
 * Compares files found under the configured directories, minus those matching any exclusion
 * pattern, with a list of previously backed-up files. A file in both lists is a change when its
 * last write time on disk is newer than the recorded one. Backed-up files no longer found become
 * deletes, and files on disk with no backed-up match become adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Backup.Api
{
	public class FileSystemDifference
	{
		public class Result
		{
			internal Result()
			{
				Deletes = new List<ApiFile>();
				Adds = new List<string>();
				Changes = new List<string>();
			}

			public List<ApiFile> Deletes { get; set; }
			public List<string> Adds { get; set; }
			public List<string> Changes { get; set; }

			public List<string> GetAllFiles()
			{
				List<string> newList = new List<string>(this.Adds);
				newList.AddRange(this.Changes);
				return newList;
			}
		}

		public FileSystemDifference()
		{
			this.BackupFiles = new List<ApiFile>();
			this.Directories = new List<string>();
			this.Exceptions = new List<Regex>();
		}

		public List<ApiFile> BackupFiles { get; set; }
		public List<string> Directories { get; set; }
		public List<Regex> Exceptions { get; set; }

		public Result CreateDifference()
		{
			var fileSystemFiles = new List<string>();
			var lockObject = new object();


			Parallel.ForEach(this.Directories, (d) =>
			{
				lock (lockObject)
				{
					fileSystemFiles.AddRange(FileSystemHelper.GetAllFiles(d));
				}
			});

			Parallel.ForEach(this.Exceptions, (re) =>
			{
				lock (lockObject)
				{
					// Walks backwards so RemoveAt doesn't skip the element shifted into the
					// removed slot.
					for (int i = (fileSystemFiles.Count - 1); i >= 0; i--)
					{
						if (re.IsMatch(fileSystemFiles[i]))
						{
							fileSystemFiles.RemoveAt(i);
						}
					}
				}
			});

			var result = new Result();

				// Paths match by exact string equality, so a difference in case counts as a
				// different file.
				foreach (string filesToUpdate in from file in fileSystemFiles
									 join bakupFile in this.BackupFiles on file equals bakupFile.Path
									 where bakupFile.LastWriteTimeUtc < File.GetLastWriteTimeUtc(bakupFile.Path)
									 select file)
				{
					result.Changes.Add(filesToUpdate);
				}

				Parallel.ForEach(this.BackupFiles, (bf) =>
				{
					lock (lockObject)
					{
						if (fileSystemFiles.IndexOf(bf.Path) == -1)
						{
							result.Deletes.Add(bf);
						}
						else
						{
							// Matched paths are removed, leaving only unbacked files, which become
							// Adds.
							fileSystemFiles.Remove(bf.Path);
						}
					}
				});

			foreach (string missing in fileSystemFiles)
			{
				result.Adds.Add(missing);
			}

			return result;
		}
	}
}
