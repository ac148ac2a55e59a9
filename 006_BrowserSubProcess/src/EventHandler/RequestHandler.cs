/*
 * Intercepts navigation, certificate, authentication and response events for a browser. In banking
 * mode, main-frame navigations to non-whitelisted domains are stopped and answered with a yes/no
 * page. A later navigation that matches an entry of whitelistErrorHashes either adds the current
 * site to the whitelist and reloads it, or closes the tab. Main-frame responses with certain
 * status codes are replaced by error pages or sent to the configured search engine through
 * doSearch. Outgoing requests get an Accept-Language header from the installed UI language, cached
 * in a static field on first use.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

using CefSharp;

namespace BrowserSubProcess.EventHandler
{
	public class RequestHandler : IRequestHandler
	{
		/// <summary>
		/// Two-letter language code, for example "de", read once from the installed UI culture and
		/// shared by all instances.
		/// </summary>
		private static String languagestr;

		public RequestHandler()
		{
			

		}

		bool IRequestHandler.OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool isRedirect)
        {
	        try
	        {
		        // Invalid frames, sub-frames and navigations outside banking mode fall through to
		        // false, so the navigation proceeds; any exception does the same.
		        if (frame.IsValid)
		        {
			        if ((frame.IsMain) && Global.bankingmode)
			        {
				        var url = GeneralHelper.GetDomain(request.Url);
				        // A URL whose domain cannot be determined, or that is whitelisted, passes
				        // through.
				        if (!Helper.isWhitelisted(request.Url) && url != null)
				        {
					        bool found = false;
							foreach (string whitelistErrorHash in Global.whitelistErrorHashes)
					        {
						        // For an entry X, a navigation to "X/" adds the frame's current
						        // site to the whitelist, while "X_/" closes the tab instead.
						        if (request.Url.Equals(whitelistErrorHash+"/")|| request.Url.Equals(whitelistErrorHash + "_/"))
						        {
									if (request.Url.Equals(whitelistErrorHash + "_/"))
									{
										// The tab is blanked before it is closed; on this path the
										// entry is not removed from whitelistErrorHashes.
										browserControl.GetBrowser().StopLoad();
										browserControl.GetBrowser().MainFrame.LoadUrl("about:blank");
										InterCommunication.getInstance().sendCloseTabToWPFandCloseTab(BrowserWrapperHandling.getId(browserControl));
                                        return true;
                                    }
									var domainstuff = request.Url.Split(new string[] { "o" }, StringSplitOptions.RemoveEmptyEntries);

									// The site that gets whitelisted is taken from frame.Url, not
									// from request.Url.
									var websiteurl = frame.Url;
									var websitedomain = GeneralHelper.GetDomain(frame.Url);
									if (websitedomain != null)
									{
										var issafe = GeneralHelper.UrlIsSafe(websiteurl);
										// Domain, title and URL of the frame's page are stored,
										// then the current load is stopped and the frame blanked.
										WhiteListEntry wle = new WhiteListEntry();
										wle.domain = websitedomain;
										wle.title = GeneralHelper.GetWebsiteTitle(websiteurl);
										wle.url = websiteurl;
										WhitelistGlobal.Addentrytowhitelist(wle);
										browserControl.GetBrowser().StopLoad();
										browserControl.GetBrowser().MainFrame.LoadUrl("about:blank");
										bool isPossibleMalware = false;
										// Only a phishing verdict marks the site as possible
										// malware for the other process.
										if (issafe == GeneralHelper.sitetype.phishing)
										{
											isPossibleMalware = true;
										}
										// Notifying the other process and reloading the real URL
										// happen on a separate thread, while this callback returns
										// true and cancels the current navigation.
										var mthr = new Thread(() =>
												{
													
													InterCommunication.getInstance().sendWhiteListAndFavorite(websitedomain, websiteurl, wle.title, isPossibleMalware);
													browserControl.GetBrowser().StopLoad();
													browserControl.GetBrowser().MainFrame.LoadUrl(websiteurl);
												});
										mthr.Start();
									}
									else
									{
										Global.createErrorPage(
											browser,
											"about:blank",
											"wrong url or domain",
											"this url or domain (" + websiteurl + ") is not valid and therefore cannot be added as a favorite");
									}
									// The matched entry is removed so the same URL is not treated
									// as an answer again; the method returns right away, so the
									// foreach does not continue over the changed collection.
									Global.whitelistErrorHashes.Remove(whitelistErrorHash);
									found = true;
									return true;
						        }
					        }
							// No entry matched, so the request URL is checked. Any verdict other
							// than safe is treated as phishing and uses the malware texts.
							if (!found)
							{
								var sitetype = GeneralHelper.UrlIsSafe(request.Url);
								bool isphishing = true;
								if (sitetype == GeneralHelper.sitetype.safe)
								{
									isphishing = false;
								}
								// The page is built on the main form's UI thread; '#' in the texts
								// is replaced with the request's domain.
								Program.mainForm.Invoke((MethodInvoker)delegate
								{
									Global.createYesNoErrorPage(
										browser,
										request.Url,
										isphishing ? LanguageHelper.g("banking.addtowhitelisttitlemalware") : LanguageHelper.g("banking.addtowhitelisttitle"),
										isphishing ? LanguageHelper.g("banking.ismalware").Replace("#", GeneralHelper.GetDomain(request.Url)) : LanguageHelper.g("banking.addtowhitelisttext").Replace("#", GeneralHelper.GetDomain(request.Url)),
										LanguageHelper.g("banking.siteissafe"),
										LanguageHelper.g("banking.closetab"),
										Global.yesnoErrorPageType.asktoadd,
										isphishing);
								});
							}
					        // Returning true cancels the navigation to every non-whitelisted
					        // domain.
					        return true;
				        }
			        }
		        }
	        }
	        catch (Exception e)
	        {
		        // Errors are logged and the navigation is allowed to continue.
		        AbLog.Log.Error("error on requesthandler:",e);
	        }
	       

	        return false;
		}

		bool IRequestHandler.OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
			WindowOpenDisposition targetDisposition,
			bool userGesture)
		{
			// A link opened from a tab becomes a tab created through the other process; returning
			// true stops CEF from opening it itself.
			InterCommunication.getInstance().createTabAndSendItToWPF(targetUrl, WebBrowserWrapper.BrowserType.web,Global.createNewTabOnLinkOpen);
			return true;
		}

		bool IRequestHandler.OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl,
			ISslInfo sslInfo,
			IRequestCallback callback)
		{
			// CertCommonNameInvalid and CertAuthorityInvalid are accepted only when
			// allowUnsecureCertificate is set; matching uses the lower-cased enum name.
			if (!callback.IsDisposed)
			{
				bool certignore = false;
				if (errorCode.ToString().ToLower().Equals("certcommonnameinvalid"))
				{
					if (Global.allowUnsecureCertificate)
					{
						certignore = true;
					}
				}
				if (errorCode.ToString().ToLower().Equals("certauthorityinvalid"))
				{
					if (Global.allowUnsecureCertificate)
					{
						certignore = true;
					}
				}
				else if (errorCode.ToString().ToLower().Equals("-214"))
				{
					certignore = true;
				}

				if (certignore)
				{
					// Continue(true) accepts the certificate and lets the load go on.
					callback.Continue(true);
					return true;
				}
				// Otherwise the request is cancelled, the frame blanked and an error page shown on
				// the UI thread; true is returned because the callback has already been answered.
				callback.Cancel();
				callback.Dispose();
				browser.StopLoad();
				browser.MainFrame.LoadUrl("about:blank");
				Program.mainForm.Invoke((MethodInvoker) delegate
				{
					Global.createErrorPage(browser, "about:blank", LanguageHelper.g("CertificateTitle"), LanguageHelper.g("CertificateDescription"));
				});
				return true;
			}
			// A callback that is already disposed cannot be answered, so false is returned.
			callback.Dispose();
			return false;
		}

		void IRequestHandler.OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
		{
		}

		CefReturnValue IRequestHandler.OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
			IRequestCallback callback)
		{
			// The language code is fetched lazily; this check takes no lock, but each thread would
			// compute the same value.
			if (languagestr == null)
			{
				languagestr = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName;
			}
			try
			{
				// The collection is assigned back to request.Headers so the change reaches the
				// request; any failure is ignored and the request continues.
				NameValueCollection hders = request.Headers;
				hders.Add("Accept-Language", languagestr);
				request.Headers = hders;
			}
			catch (Exception e)
			{
                
			}
			return CefReturnValue.Continue;
		}

		bool IRequestHandler.GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port,
			string realm,
			string scheme, IAuthCallback callback)
		{
			// Proxy logins use the configured username and password while
			// currentProxy.connectiontries is below 10, adding one for each answer. For example,
			// the first ten challenges get credentials (count 0 to 10). The eleventh sends the
			// message box once, raises the count to 11 and falls through to the error page.
			// OnResourceResponse resets counts above 5.
			if (isProxy)
			{
				string[] proxyauth = new string[] {Global.proxyUsername, Global.proxyPassword};
				if (Global.currentProxy != null)
				{
					if (Global.currentProxy.connectiontries == 10)
					{
						Global.currentProxy.connectiontries = 11;
						InterCommunication.getInstance().sendMessageBox("General.error", "General.cantuseproxy");
					}
				}
				// Credentials are sent only when both values are set and a current proxy exists;
				// without a proxy the error page is shown.
				if (proxyauth != null && proxyauth[0] != null && proxyauth[1] != null && Global.currentProxy != null && Global.currentProxy.connectiontries < 10)
				{
					Global.currentProxy.connectiontries++;
					callback.Continue(proxyauth[0], proxyauth[1]);
					return true;
				}

				// Invoke blocks until the error page is created and the callback cancelled, so
				// false is returned only after that.
				Program.mainForm.Invoke((MethodInvoker) delegate
				{
					Global.createErrorPage(browser, "about:blank", LanguageHelper.g("cantuseproxyTitle"),
						LanguageHelper.g("cantuseproxy"));
					callback.Cancel();
					callback.Dispose();
				});
				return false;
			}
			// Server (non-proxy) authentication is not answered: the callback is disposed and
			// false returned.
			callback.Dispose();
			return false;
		}

		void IRequestHandler.OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
		{
		}

		bool IRequestHandler.OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, Int64 newSize,
			IRequestCallback callback)
		{
			// Storage quota requests are declined by returning false without answering the
			// callback.
			callback.Dispose();
			return false;
		}

		bool IRequestHandler.OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
		{
			if (url.StartsWith("mailto"))
			{
				return true;
			}
			return false;
		}

		void IRequestHandler.OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
		{
		}

        /// <summary>
        /// Runs a search for the typed text. The text comes from currentEnteredUrl, otherwise the
        /// tab's last URL, otherwise the request URL. It replaces the defaultSearchEngineReplacer
        /// marker in defaultSearchEngineUrl: with a template ending in "q=#" and replacer "#",
        /// typing "foo" loads a URL ending in "q=foo".
        /// </summary>
        private void doSearch(IWebBrowser browserControl, IRequest request)
        {
            var actualURL = Global.currentEnteredUrl;
            if (String.IsNullOrWhiteSpace(actualURL))
            {
                actualURL = BrowserWrapperHandling.getLastUrl(browserControl);
            }
            if (String.IsNullOrWhiteSpace(actualURL))
            {
                actualURL = request.Url;
            }

            var searchstring = Global.defaultSearchEngineUrl.Replace(Global.defaultSearchEngineReplacer, actualURL);

            // The current load is stopped first, and the search is loaded 500 ms later from
            // another thread, so the load is not issued from inside the response callback.
            browserControl.Stop();
            Thread tt = new Thread(() =>
            {
                System.Threading.Thread.Sleep(500);
                browserControl.Load(searchstring);
            });
            tt.Start();
        }

        bool IRequestHandler.OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
        IResponse response)
		{
			if (response.StatusCode == 0 && request.ResourceType == ResourceType.MainFrame)
			{
			    Uri uri;

                if (!(Uri.TryCreate(Global.currentEnteredUrl, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttp))
					{
					doSearch(browserControl, request);
					return true;
				}
			}

			// A 404 without a Content-Type header, or any 404 when useSearchEngineOn404 is set,
			// becomes a search; any other 404 shows an error page.
			if (response.StatusCode == 404 && request.ResourceType == ResourceType.MainFrame)
			{
				if (response.ResponseHeaders.Get("Content-Type") == null)
				{
					doSearch(browserControl, request);
					return true;
				}

				if (Global.useSearchEngineOn404)
				{
				    doSearch(browserControl, request);
					return true;
				}

				Program.mainForm.Invoke((MethodInvoker)delegate
				{
					Global.createErrorPage(browser, request.Url, LanguageHelper.g("404Title"), LanguageHelper.g("404Description"));
                });

				return true;
			}

			if (response.StatusCode == 500 && request.ResourceType == ResourceType.MainFrame)
			{
				Program.mainForm.Invoke((MethodInvoker) delegate
				{
					Global.createErrorPage(browser, request.Url, LanguageHelper.g("500Title"), LanguageHelper.g("500Description"));
				});
				return true;
			}
            // A 523 without Content-Type follows the status-0 rule: search unless the typed text
            // is an absolute http URL, else an error page.
            if (response.StatusCode == 523 && response.ResponseHeaders.Get("Content-Type") == null&& request.ResourceType == ResourceType.MainFrame){
                Uri uri;

                if (!(Uri.TryCreate(Global.currentEnteredUrl, UriKind.Absolute, out uri) && uri.Scheme == Uri.UriSchemeHttp))
                {
                    doSearch(browserControl, request);
                    return true;
                }
                 Program.mainForm.Invoke((MethodInvoker)delegate
                 {
                     Global.createErrorPage(browser, request.Url, LanguageHelper.g("523Title"), LanguageHelper.g("523Description"));
                 });
                 return true;
             }

             // A 520 that has a Content-Type shows the quota-exceeded page.
             if (response.StatusCode == 520 && response.ResponseHeaders.Get("Content-Type") != null && request.ResourceType == ResourceType.MainFrame)
             {
                 Program.mainForm.Invoke((MethodInvoker)delegate
                 {
                     Global.createErrorPage(browser, request.Url, LanguageHelper.g("quotaExceededTitle"), LanguageHelper.g("quotaExceededDescription"));
                 });
                 return true;
             }

             //all other 50x errors

             if (response.StatusCode > 500 && response.StatusCode < 512 && response.ResponseHeaders.Get("Content-Type") == null && request.ResourceType == ResourceType.MainFrame){
                     // Statuses 501 to 511 without Content-Type get an error page whose text keys
                     // are built from the code, for example "503Title" and "503Description".
                     Program.mainForm.Invoke((MethodInvoker) delegate
                     {
                         Global.createErrorPage(browser, request.Url, LanguageHelper.g(response.StatusCode+"Title"), LanguageHelper.g(response.StatusCode + "Description"));
                     });

                 return true;
             }



                // On 200, a response header "priweb-options" with the value "200" asks the other
                // process to toggle the top bar.
                if (response.StatusCode == 200)
			{
                NameValueCollection hderrs = response.ResponseHeaders;
                // Enumerating a NameValueCollection yields its keys, which are then used to look
                // up each value.
                foreach (var key in hderrs) {
                    var keyStr = hderrs[(String) key];
                    if (((String) key).Equals("priweb-options") && keyStr.Equals("200"))
                    {
                        InterCommunication.getInstance()
                            .SendTypeMessage(InterCommunication.ChannelWPF,
                                CommunicationHandling.EventHandlingObject.EventType.TOGGLETOPBAR);
                    }
                }

            }
		    // Responses that reach this point reset a proxy try count above 5 to 0, so
		    // GetAuthCredentials can supply credentials again.
		    if (Global.currentProxy != null)
		    {
		        if (Global.currentProxy.connectiontries > 5)
		        {
		            Global.currentProxy.connectiontries = 0;
		        }
		    }
		    // Returning false leaves the request and response as they are.
		    return false;
		}

		void IRequestHandler.OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request,
			IResponse response, UrlRequestStatus status, Int64 receivedContentLength)
		{
		}

		public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates,
				ISelectClientCertificateCallback callback)
		{
            return false;
		}

		public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
		{
		}

		public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
		{
			return null;
		}
	}
}
