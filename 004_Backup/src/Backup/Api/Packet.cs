using System;
using System.IO;

namespace Backup.Api
{
	public class Packet
	{
		/// <summary>Raw bytes read per part of a file (1 MiB).</summary>
		public const int PacketSize = 1024 * 1024;

		public Int32 Id { get; set; }
		public Stream BaseStream { get; set; }

		public virtual void Close()
		{
			BaseStream.Close();
		}

		public static Packet CreateFilePacket(int id, string filename)
		{
			// File.Create truncates any existing file; the caller owns the stream and must call
			// Close.
			return new Packet() { Id = id, BaseStream = File.Create(filename) };
		}
	}
}
