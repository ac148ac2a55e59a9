/*
 * Restores files from a backup archive. The index locates each file's parts in the archive. Each
 * part is read from one shared stream, decrypted when the index is protected, decompressed by its
 * own mode, and appended to the target file. Restore over a list handles files in parallel and
 * collects failures in NotRestored instead of throwing them. Dispose closes the index, deletes the
 * index file and closes the archive stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Backup.Api;
using System.Threading;
using ZetaLongPaths;

namespace Backup.Api
{
	internal interface ICrypt
	{
		byte[] Encrypt(byte[] bytes);
		byte[] Decrypt(byte[] bytes);
	}

	public class Restorer : IDisposable
	{
		#region Properties

		#region NotRestored

		/// <summary>
		/// Pairs of target path and the exception that stopped its restore. Parallel workers add to
		/// it, so additions are guarded by _NotRestoredLock.
		/// </summary>
		private List<KeyValuePair<string, Exception>> _NotRestored = null;
		private object _NotRestoredLock = new object();

		public List<KeyValuePair<string, Exception>> NotRestored
		{
			get { return _NotRestored; }
			private set { _NotRestored = value; }
		}

		#endregion NotRestored

		#region Index

		private Indexer _Index = null;
		private Stream stream = null;

		public Indexer Index
		{
			get { return _Index; }
			private set { _Index = value; }
		}
		#endregion Index

		#region Decompress

		private SnappyCompression _snappy = new SnappyCompression();
		private GzipCompression _gzip = new GzipCompression();
		private QuickLzCompression _quicklz = new QuickLzCompression();

		#endregion Decompress

		#region Crypting

		ICrypt _cipher = null;
		object cryptLock = new object();

		#endregion Crypting

		#endregion

		public Restorer(string filename)
		{
			NotRestored = new List<KeyValuePair<string, Exception>>();
			Index = Indexer.OpenIndex(filename, true, null);
			stream = File.OpenRead(filename);
		}

		#region Async

		public void RestoreAsync(List<ApiFile> files, StatusHandler status, int threadCount = 3, String toPath = "", bool withoutPath = false)
		{
			ThreadPool.QueueUserWorkItem((_) => Restore(files, status, threadCount, toPath, withoutPath));
		}

		#endregion Async

		public void Restore(List<ApiFile> files, StatusHandler status, int threadCount = 3, String toPath = "", bool withoutPath = false)
		{
			status.Count = files.Count;
			status.Value = 0;
			status.OnBegin();
			System.Threading.Tasks.Parallel.ForEach(files, new System.Threading.Tasks.ParallelOptions() { MaxDegreeOfParallelism = threadCount }, (file) =>
			{
				if (!status.Canceling)
				{
					String filename;
					// The target path is the original path, or toPath plus the file name, or
					// toPath plus the path with ":\" removed. For example, toPath "D:\r" and
					// "C:\data\a.txt" give "D:\r\Cdata\a.txt".
					if (String.IsNullOrWhiteSpace(toPath))
						filename = file.Path;
					else
						if (withoutPath)
							filename = String.Format(@"{0}\{1}", toPath, Path.GetFileName(file.Path));
						else
							filename = String.Format(@"{0}\{1}", toPath, file.Path.Replace(@":\", String.Empty));
					Restore(file, filename);
					status.Value += 1;
				}
			});
			status.OnFinnish();
		}

		public void Restore(ApiFile file, string filename)
		{
			try
			{
				FilePart[] parts = Index.GetFileParts(file.Id);
				ZlpFileInfo fileInfo = new ZlpFileInfo(filename);
				if (!ZlpIOHelper.DirectoryExists(fileInfo.DirectoryName))
					ZlpIOHelper.CreateDirectory(fileInfo.DirectoryName);
				// A file with no parts leaves only its directory created, and no file is written.
				if (parts.Length == 0)
					return;

				ZlpIOHelper.DeleteFile(filename);

				using (FileStream fs = fileInfo.OpenWrite())
				{
					foreach (FilePart part in parts)
					{
						byte[] bytes = null;
						// All workers share the archive stream, so the seek and the read must stay
						// together under the lock.
						lock (cryptLock)
						{
							stream.Position = part.StartPosition;
							bytes = ReadPart(stream, part.Length);
						}
						if (Index.IsProtected)
						{
							// The cipher is created once, lazily, with a second null check under
							// the lock.
							if (_cipher == null)
							{
								lock (cryptLock)
								{
									if (_cipher == null)
										_cipher = new ByteShiftCipher((byte)Index.Password.Length);
								}
							}
							bytes = _cipher.Decrypt(bytes);
						}
						// Mode None matches no branch, so those bytes are written unchanged.
						if (part.Compression == CompressionMode.QuickLZ)
						{
							bytes = _quicklz.Decompress(bytes);
						}
						else if (part.Compression == CompressionMode.GZip)
						{
							bytes = _gzip.Decompress(bytes);
						}
						else if (part.Compression == CompressionMode.Snappy)
						{
							bytes = _snappy.Decompress(bytes);
						}
						fs.Write(bytes, 0, bytes.Length);
					}
				}
			}
			catch (Exception e)
			{
				lock(_NotRestoredLock)
					NotRestored.Add(new KeyValuePair<string, Exception>(filename, e));
			}
		}

		/// <summary>
		/// Loops because Read may return fewer bytes than asked. A stream that ends early leaves
		/// the part short, which throws.
		/// </summary>
		private static byte[] ReadPart(Stream stream, int length)
		{
			byte[] data = new byte[length];
			int f = 0;
			int read;
			do
			{
				read = stream.Read(data, f, length - f);
				f += read;
			} while (f < length && read > 0);
			if (length != f) throw new Exception("exception.reading.package");
			return data;
		}

		public void Dispose()
		{
			Index.Dispose();
			File.Delete(Index.Location);
			stream.Close();
		}
	}
}
