/*
 * Exception with a fixed message that keeps the filename in a separate property.
 */
using System;

namespace Backup.Api
{
	public class CancelOpeningException : Exception
	{
		public CancelOpeningException(string filename)
			: base("Cancel Opening")
		{
			this.Filename = filename;
		}

		public string Filename { get; private set; }

	}
}
