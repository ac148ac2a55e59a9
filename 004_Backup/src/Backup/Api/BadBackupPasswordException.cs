/*
 * Carries a backup filename as its message, plus the underlying error.
 */
using System;

namespace Backup.Api
{
	public class BadBackupPasswordException:Exception
	{
		public BadBackupPasswordException(string filename, Exception innerException) : base(filename, innerException) { }
	}
}
