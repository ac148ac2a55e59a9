/*
 * Manages the backup container stream, laid out as a one-byte protection flag, an eight-byte index
 * offset, packet data, and the index database appended at the end. Opening an existing container
 * seeks to the stored offset, so new packets overwrite the old appended index, and zeroes the
 * header offset until Dispose appends the fresh index and rewrites the header.
 */
using System;
using System.IO;
namespace Backup.Api
{
	public class BackupPacketLayer : IDisposable
	{
		public Indexer Index { get; private set; }
		protected FileStream BackupStream { get; private set; }
		public string Filename { get; private set; }
		protected object m_packetLock = new object();

		protected BackupPacketLayer(string filename, bool createNew = true, string password = null)
		{
			Filename = filename;
			if (createNew)
			{
				Index = Indexer.CreateNewIndex(filename, password);
				BackupStream = File.Create(Filename);
				// Header placeholder with flag 0 and offset 0, rewritten by Dispose.
				BackupStream.WriteByte(0);
				BackupStream.Write(new byte[8], 0, 8);
			}
			else
			{
				Index = Indexer.OpenIndex(filename, false, null);

				try
				{
					BackupStream = File.Open(Filename, FileMode.Open, FileAccess.ReadWrite);
				}
				catch (IOException e)
				{
					throw new BackupInUseException(filename, e);
				}
				byte[] startArray = new byte[8];
				BackupStream.Position = 1;
				BackupStream.Read(startArray, 0, 8);
				BackupStream.Position = 1;
				BackupStream.Write(new byte[8], 0, 8);

				var backupStart = BitConverter.ToInt64(startArray, 0);
				// A zero offset means no index was appended, so writing continues at the end of
				// the stream.
				if (backupStart == 0)
				{
					backupStart = BackupStream.Length;
				}
				BackupStream.Position = backupStart;
			}
		}

		protected BackupFile getPacket(BackupFile file, int filePartsCount)
		{
			file.Id = Index.AddFile(file, filePartsCount);
			return file;
		}

		public virtual void Dispose()
		{	
			if(Index.ReadOnly==false)
			{
				//finalize index database passwof protected
				BackupStream.Flush(true);
				bool BackupIsProtected = string.IsNullOrWhiteSpace(Index.Password) == false;
				Index.Dispose();
				using (FileStream fstream = File.OpenRead(Index.Location))
				{
					// The index copy starts here, and this position is stored in header bytes 1–8
					// so a later open can seek back to it.
					long pos = BackupStream.Position;
					byte[] data = new byte[1024];
					int read = fstream.Read(data, 0, data.Length);
					while (read > 0)
					{
						BackupStream.Write(data, 0, read);
						read = fstream.Read(data, 0, data.Length);
					}
					BackupStream.Position=0;
					if (BackupIsProtected)
						BackupStream.WriteByte(1);
					else
						BackupStream.WriteByte(0);
					BackupStream.Write(BitConverter.GetBytes(pos), 0, 8);
				}
			}

			BackupStream.Flush(true);
			BackupStream.Close();
			BackupStream.Dispose();
			File.Delete(string.Format("{0}-journal", Index.Location));
			File.Delete(Index.Location);
		}
	}
}
