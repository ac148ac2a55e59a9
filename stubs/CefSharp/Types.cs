// Stand-in for CefSharp (the Chromium engine is native and not served): the browser, frame, request and callback shapes the handlers use.
using System;
using System.Collections.Specialized;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; }
        bool IsLoading { get; }
        bool IsBrowserInitialized { get; }
        IBrowser GetBrowser();
        IFrame GetFocusedFrame();
        void Load(string url);
        void Stop();
    }

    public interface IBrowser
    {
        int Identifier { get; }
        IFrame MainFrame { get; }
        IFrame FocusedFrame { get; }
        bool IsDisposed { get; }
        bool IsPopup { get; }
        IBrowserHost GetHost();
        void StopLoad();
    }

    public interface IBrowserHost
    {
        void StartDownload(string url);
    }

    public interface IFrame
    {
        bool IsValid { get; }
        bool IsMain { get; }
        string Url { get; }
        void LoadUrl(string url);
        void LoadStringForUrl(string html, string url);
        void Copy();
        void Paste();
    }

    public interface IRequest
    {
        string Url { get; }
        ResourceType ResourceType { get; }
        /// <summary>A copy of the request's headers: a change counts once it is set back.</summary>
        NameValueCollection Headers { get; set; }
    }

    public interface IResponse
    {
        int StatusCode { get; }
        NameValueCollection ResponseHeaders { get; }
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool allow);
        void Cancel();
    }

    public interface IAuthCallback : IDisposable
    {
        void Continue(string username, string password);
        void Cancel();
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        void Cancel();
    }

    public interface IJsDialogCallback : IDisposable { }
    public interface IRunContextMenuCallback : IDisposable { }
    public interface ISelectClientCertificateCallback : IDisposable { }
    public interface ISslInfo { }
    public interface IResponseFilter { }
    public interface IPopupFeatures { }
    public interface IBrowserSettings { }

    public interface IWindowInfo
    {
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }

    public interface IContextMenuParams
    {
        string LinkUrl { get; }
        string SourceUrl { get; }
        bool HasImageContents { get; }
    }

    public interface IMenuModel
    {
        int Count { get; }
        void Clear();
        void AddItem(CefMenuCommand commandId, string label);
        void AddSeparator();
        string GetLabelAt(int index);
        CefMenuCommand GetCommandIdAt(int index);
    }

    public class DownloadItem
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
        public long CurrentSpeed { get; set; }
        public int PercentComplete { get; set; }
        public long ReceivedBytes { get; set; }
        public long TotalBytes { get; set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }
        public IFrame Frame { get; }
        public CefErrorCode ErrorCode { get; }
        public string ErrorText { get; }
        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool isLoading)
        {
            Browser = browser;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; }
        public bool IsLoading { get; }
    }

    public class FrameLoadStartEventArgs : EventArgs { }
    public class FrameLoadEndEventArgs : EventArgs { }
    public class AddressChangedEventArgs : EventArgs { }
    public class ConsoleMessageEventArgs : EventArgs { }
    public class StatusMessageEventArgs : EventArgs { }
    public class TitleChangedEventArgs : EventArgs { }

    /// <summary>Chromium's network error numbers.</summary>
    public enum CefErrorCode
    {
        None = 0,
        Aborted = -3,
        NetworkChanged = -21,
        ConnectionFailed = -104,
        InternetDisconnected = -106,
        CertCommonNameInvalid = -200,
        CertAuthorityInvalid = -202
    }

    public enum CefReturnValue { Cancel, Continue, ContinueAsync }
    public enum ResourceType { MainFrame, SubFrame, Image, Other }
    public enum WindowOpenDisposition { CurrentTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow }
    public enum CefTerminationStatus { AbnormalTermination, ProcessWasKilled, ProcessCrashed }
    public enum UrlRequestStatus { Unknown, Success, IoPending, Canceled, Failed }
    public enum CefJsDialogType { Alert, Confirm, Prompt }
    public enum CefFocusSource { FocusSourceNavigation, FocusSourceSystem }
    public enum CefMenuCommand { NotFound = -1, Back = 100, Forward = 101, Reload = 102 }

    [Flags]
    public enum CefEventFlags { None = 0 }
}
