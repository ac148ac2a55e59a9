/*
 * Builds backup file descriptors, either from a given name and timestamp or from the file's size
 * and times on disk. Create uses the creation time when the last access time is earlier than
 * creation, otherwise the last write time, and rewraps any failure with the filename in its
 * message.
 */
using System;
using System.IO;

namespace Backup.Api
{
	public class BackupFile : ApiFile
	{
		public BackupFile() 
		{
		}

		public static BackupFile Init(string filename, DateTime time)
		{
			return new BackupFile { LastWriteTimeUtc=time,Path=filename, Name=filename };
		}

		public static BackupFile Create(string filename)
		{
			var file = new BackupFile();
			try
			{
				FileInfo info = new FileInfo(filename);
				file.Length = info.Length;
				try
				{
					if (info.LastAccessTimeUtc.Ticks < info.CreationTimeUtc.Ticks)
					{
						file.LastWriteTimeUtc = info.CreationTimeUtc;
					}
					else
					{
						file.LastWriteTimeUtc = info.LastWriteTimeUtc;
					}
				}
				catch (ArgumentOutOfRangeException)
				{
						// Out-of-range file times fall back to the current local time.
						file.LastWriteTimeUtc = DateTime.Now;
				}
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("File {0} Exception {1}", filename, e.Message), e) ;
			}
			file.Path = filename;
			file.Name = filename;

			return file;
		}
	}
}
