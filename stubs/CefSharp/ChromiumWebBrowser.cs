// Stand-in for CefSharp.WinForms (the Chromium engine is native and not served): a browser control that renders nothing, but fetches its pages and calls its handlers as the engine does.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    /// <summary>
    /// A navigation runs on the caller's thread: before-browse, before-resource-load, the answer
    /// (certificate fault, 401/407 sign-in, download), resource response, then the page is
    /// kept as its source (<see cref="Html"/>). A failed load goes to the load handler. A navigation that a newer one
    /// (or a stop) overtakes while a handler runs ends there.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private static int _ids;
        private readonly Browser _browser;
        private int _navigation;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            _browser = new Browser(this);
        }

        public IRequestHandler RequestHandler { get; set; }
        public ILoadHandler LoadHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IDisplayHandler DisplayHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IFocusHandler FocusHandler { get; set; }
        public IBrowserSettings BrowserSettings { get; set; }
        public RequestContext RequestContext { get; set; }

        public string Address { get; private set; }
        public bool IsLoading { get; private set; }
        public bool IsBrowserInitialized { get; private set; }
        /// <summary>The source of the page on show.</summary>
        public string Html => _browser.Frame.Html;

        public IBrowser GetBrowser() => _browser;
        public IFrame GetFocusedFrame() => _browser.Frame;
        public void Stop() => _browser.StopLoad();

        /// <summary>The engine's browser comes with the control's window, and loads the address it was made with.</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsBrowserInitialized)
            {
                IsBrowserInitialized = true;
                Load(Address);
            }
        }

        public void Load(string url)
        {
            int navigation = Interlocked.Increment(ref _navigation);
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                url = uri.AbsoluteUri;
            }
            var request = new Request(url, ResourceType.MainFrame);
            SetLoading(true);
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, _browser, _browser.Frame, request, false))
            {
                if (navigation == _navigation) Fail(url, CefErrorCode.Aborted);
                return;
            }
            if (navigation != _navigation) return;
            string previous = Address;
            Address = url;
            if (url == "about:blank")
            {
                ShowPage(url, "");
                return;
            }
            CefErrorCode error;
            Response response = Fetch(request, out error);
            if (navigation != _navigation) return;
            if (response == null)
            {
                Fail(url, error);
                return;
            }
            if (RequestHandler != null && RequestHandler.OnResourceResponse(this, _browser, _browser.Frame, request, response))
            {
                // The handler has taken the navigation over.
                if (navigation == _navigation) SetLoading(false);
                return;
            }
            if (navigation != _navigation) return;
            string disposition = response.ResponseHeaders["Content-Disposition"];
            if (disposition != null && disposition.StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
            {
                Address = previous;
                SetLoading(false);
                Download(url, response);
                return;
            }
            ShowPage(url, response.Body);
        }

        /// <summary>The page asks for fullscreen, or leaves it.</summary>
        public void RequestFullscreen(bool fullscreen)
        {
            DisplayHandler?.OnFullscreenModeChange(this, _browser, fullscreen);
        }

        /// <summary>The page calls alert, confirm or prompt; true when the engine would show its own dialog.</summary>
        public bool ShowJsDialog(CefJsDialogType dialogType, string messageText)
        {
            bool suppressMessage = false;
            return JsDialogHandler == null ||
                   !JsDialogHandler.OnJSDialog(this, _browser, Address, dialogType, messageText, "", new Callback(), ref suppressMessage) && !suppressMessage;
        }

        /// <summary>The user right-clicks: the menu the engine would show, or null when the handler shows its own.</summary>
        public IMenuModel ShowContextMenu(IContextMenuParams parameters)
        {
            var model = new MenuModel();
            model.AddItem(CefMenuCommand.Back, "Back");
            model.AddItem(CefMenuCommand.Forward, "Forward");
            model.AddItem(CefMenuCommand.Reload, "Reload");
            if (MenuHandler == null) return model;
            MenuHandler.OnBeforeContextMenu(this, _browser, _browser.Frame, parameters, model);
            return MenuHandler.RunContextMenu(this, _browser, _browser.Frame, parameters, model, new Callback()) ? null : model;
        }

        /// <summary>The user picks an item of the context menu.</summary>
        public void ChooseContextMenuItem(IContextMenuParams parameters, CefMenuCommand commandId)
        {
            if (MenuHandler == null) return;
            MenuHandler.OnContextMenuCommand(this, _browser, _browser.Frame, parameters, commandId, CefEventFlags.None);
            MenuHandler.OnContextMenuDismissed(this, _browser, _browser.Frame);
        }

        private Response Fetch(Request request, out CefErrorCode error)
        {
            error = CefErrorCode.Aborted;
            if (RequestHandler != null && RequestHandler.OnBeforeResourceLoad(this, _browser, _browser.Frame, request, new Callback()) == CefReturnValue.Cancel)
            {
                return null;
            }
            while (true)
            {
                Response response = (Cef.Network ?? Response.Fetch)(request);
                if (response == null)
                {
                    error = CefErrorCode.InternetDisconnected;
                    return null;
                }
                if (response.CertificateError != CefErrorCode.None)
                {
                    var certificate = new Callback();
                    if (RequestHandler == null || !RequestHandler.OnCertificateError(this, _browser, response.CertificateError, request.Url, null, certificate) || !certificate.Allowed)
                    {
                        error = response.CertificateError;
                        return null;
                    }
                }
                bool isProxy = response.StatusCode == 407;
                if (!isProxy && response.StatusCode != 401) return response;
                var auth = new Callback();
                var uri = new Uri(request.Url);
                if (RequestHandler == null || !RequestHandler.GetAuthCredentials(this, _browser, _browser.Frame, isProxy, uri.Host, uri.Port, "", "basic", auth) || auth.UserName == null)
                {
                    return response;
                }
                NameValueCollection headers = request.Headers;
                headers[isProxy ? "Proxy-Authorization" : "Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(auth.UserName + ":" + auth.Password));
                request.Headers = headers;
            }
        }

        private void Download(string url, Response response)
        {
            byte[] bytes = response.Content;
            string disposition = response.ResponseHeaders["Content-Disposition"];
            var item = new DownloadItem
            {
                Id = Interlocked.Increment(ref _ids),
                Url = url,
                SuggestedFileName = disposition != null ? new ContentDisposition(disposition).FileName : Path.GetFileName(new Uri(url).LocalPath),
                TotalBytes = bytes.Length
            };
            var callback = new Callback();
            DownloadHandler?.OnBeforeDownload(_browser, item, callback);
            if (item.IsCancelled || callback.DownloadPath == null) return;
            item.FullPath = callback.DownloadPath;
            File.WriteAllBytes(item.FullPath, bytes);
            item.ReceivedBytes = bytes.Length;
            item.PercentComplete = 100;
            item.IsComplete = true;
            DownloadHandler?.OnDownloadUpdated(_browser, item, callback);
        }

        private void StartDownload(string url)
        {
            CefErrorCode error;
            Response response = Fetch(new Request(url, ResourceType.Other), out error);
            if (response != null) Download(url, response);
        }

        private void LoadString(string html, string url)
        {
            Interlocked.Increment(ref _navigation);
            Address = url;
            ShowPage(url, html);
        }

        private void ShowPage(string url, string html)
        {
            _browser.Frame.Url = url;
            _browser.Frame.Html = html;
            SetLoading(false);
        }

        private void Fail(string url, CefErrorCode error)
        {
            SetLoading(false);
            LoadHandler?.OnLoadError(this, new LoadErrorEventArgs(_browser, _browser.Frame, error, error.ToString(), url));
        }

        private void SetLoading(bool isLoading)
        {
            if (IsLoading == isLoading) return;
            IsLoading = isLoading;
            LoadHandler?.OnLoadingStateChange(this, new LoadingStateChangedEventArgs(_browser, isLoading));
        }

        private class Browser : IBrowser, IBrowserHost
        {
            private readonly ChromiumWebBrowser _control;

            public Browser(ChromiumWebBrowser control)
            {
                _control = control;
                Frame = new Frame(control);
                Identifier = Interlocked.Increment(ref _ids);
            }

            public Frame Frame { get; }
            public int Identifier { get; }
            public IFrame MainFrame => Frame;
            public IFrame FocusedFrame => Frame;
            public bool IsDisposed => _control.IsDisposed;
            public bool IsPopup => false;
            public IBrowserHost GetHost() => this;
            public void StartDownload(string url) => _control.StartDownload(url);

            public void StopLoad()
            {
                Interlocked.Increment(ref _control._navigation);
                _control.SetLoading(false);
            }
        }

        private class Frame : IFrame
        {
            private readonly ChromiumWebBrowser _control;

            public Frame(ChromiumWebBrowser control)
            {
                _control = control;
            }

            public string Html { get; set; } = "";
            public string Url { get; set; } = "";
            public bool IsValid => !_control.IsDisposed;
            public bool IsMain => true;
            public void LoadUrl(string url) => _control.Load(url);
            public void LoadStringForUrl(string html, string url) => _control.LoadString(html, url);

            // The stand-in's pages have no selection or input to copy from or paste into.
            public void Copy() { }
            public void Paste() { }
        }

        private class Request : IRequest
        {
            private NameValueCollection _headers = new NameValueCollection();

            public Request(string url, ResourceType resourceType)
            {
                Url = url;
                ResourceType = resourceType;
            }

            public string Url { get; }
            public ResourceType ResourceType { get; }

            public NameValueCollection Headers
            {
                get { return new NameValueCollection(_headers); }
                set { _headers = new NameValueCollection(value); }
            }
        }

        /// <summary>Every callback the engine hands a handler; it keeps the answer.</summary>
        private class Callback : IRequestCallback, IAuthCallback, IBeforeDownloadCallback, IDownloadItemCallback,
            IJsDialogCallback, IRunContextMenuCallback
        {
            public bool Allowed { get; private set; }
            public string UserName { get; private set; }
            public string Password { get; private set; }
            public string DownloadPath { get; private set; }
            public bool IsDisposed { get; private set; }

            public void Continue(bool allow) => Allowed = allow;

            public void Continue(string username, string password)
            {
                UserName = username;
                Password = password;
            }

            public void Continue(string downloadPath, bool showDialog) => DownloadPath = downloadPath;
            public void Cancel() => Allowed = false;
            public void Dispose() => IsDisposed = true;
        }

        private class MenuModel : IMenuModel
        {
            private readonly List<KeyValuePair<CefMenuCommand, string>> _items = new List<KeyValuePair<CefMenuCommand, string>>();

            public int Count => _items.Count;
            public void Clear() => _items.Clear();
            public void AddItem(CefMenuCommand commandId, string label) => _items.Add(new KeyValuePair<CefMenuCommand, string>(commandId, label));
            public void AddSeparator() => AddItem(CefMenuCommand.NotFound, "");
            public string GetLabelAt(int index) => _items[index].Value;
            public CefMenuCommand GetCommandIdAt(int index) => _items[index].Key;
        }
    }
}
