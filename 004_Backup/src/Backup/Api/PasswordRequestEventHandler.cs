/*
 * Callback that returns a password for a file and may set cancel to stop asking.
 */
using System;

namespace Backup.Api
{
	public delegate String PasswordRequestEventHandler(Object sender, String filename, out bool cancel, int tryCount, Exception e);
}
