/*
 * Carries a backup filename as its message, plus the underlying error.
 */
using System;

namespace Backup.Api
{
	public class BackupInUseException : Exception
	{
		public BackupInUseException(string filename, Exception innerException) : base(filename, innerException) { }
	}
}
