using CefSharp;

namespace BrowserSubProcess.EventHandler
{
	/// <summary>
	/// Pages from this browser never get a JavaScript dialog shown.
	/// </summary>
	internal class JsDialogHandler : IJsDialogHandler
	{
		public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
		{
		}

		/// <summary>
		/// Reported as handled, so CEF shows no leave-page prompt.
		/// </summary>
		public bool OnJSBeforeUnload(IWebBrowser browserControl , IBrowser browser, string message, bool isReload, IJsDialogCallback callback )
		{
			return true;
		}

		public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText,
			IJsDialogCallback callback, ref bool suppressMessage)
		{
			// Suppressed rather than handled, so the page gets its answer at once and no dialog is shown.
			suppressMessage = true;
			return false;
		}

		public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
		{
		}
	}
}
