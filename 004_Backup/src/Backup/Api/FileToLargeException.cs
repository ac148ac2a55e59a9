/*
 * Carries only the filename as its exception message.
 */
using System;

namespace Backup.Api
{
	public class FileToLargeException : Exception
	{
		public FileToLargeException(string filename) : base(filename) { }
	}
}
