/*
 * Leaves focus handling to CEF: OnSetFocus returns false so focus requests are allowed, and the
 * notifications do nothing.
 */
using System;

using CefSharp;
using CefSharp.WinForms;

namespace BrowserSubProcess.EventHandler
{
	internal class FocusHandler : IFocusHandler
	{
		public void OnGotFocus()
		{
		}

		public bool OnSetFocus(CefFocusSource source)
		{
			
			return false;
		}

		public void OnTakeFocus(bool next)
		{
			
		}
	}
}
