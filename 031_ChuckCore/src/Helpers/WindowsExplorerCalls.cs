/*
 * Sends the shell notification that file associations changed, with no item identifiers, so
 * Explorer reloads them; any exception from the native call is logged through the given
 * ErrorHandler instead of thrown.
 */
using System;
using System.Runtime.InteropServices;
using NorneZa;

namespace ChuckCore.Helpers
{
	public static class WindowsExplorerCalls
	{
		private const int SHCNE_ASSOCCHANGED = 0x08000000;
		private const int SHCNF_IDLIST = 0;

		[DllImport("shell32.dll")]
		private static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr wItem2);

		public static void ClearWindowsExplorerCache(ErrorHandler eh)
		{
		    try
		    {
				SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
			}
			catch (Exception e)
			{
				eh.LogException(e);
			}
		}
	}
}
