using System;
using System.Data;

namespace Backup.Api
{
	/// <summary>
	/// One backup run in the index, with its creation time.
	/// </summary>
	public class BackupPart
	{
		public BackupPart() { }

		/// <summary>
		/// ID of Part
		/// </summary>
		public int Id { get; internal set; }

		/// <summary>
		/// Date of Backup
		/// </summary>
		public DateTime Created { get; internal set; }

		/// <summary>
		/// Override ToString
		/// </summary>
		/// <returns>Date of Backup (string)</returns>
		public override string ToString()
		{
			return this.Created.ToString();
		}
	}
}
