/*
 * Holds the shared state and escaping rules for posting a link to a social network: each subclass
 * constructor fills the URL parts through the setters, its ComposeUrl joins them into ShareUrl,
 * and PostNow or Share opens that address. Share reads ShareUrl as it stands, so ComposeUrl must
 * run before it; Share may then copy the description to the clipboard and raises Shared to report
 * whether it did.
 */
using System;
using System.Windows;
using AbCommons.Helper;

namespace RenvaZa.SocialNetworks
{
    /// <summary>
    /// The base SocialService
    /// this is an abstract class. Every class that inherits should implement 
    /// ComposeUrl and PostNow methods
    /// </summary>
    public abstract class SocialService
    {
        /// <summary>
        /// Carries to Shared handlers whether Share put the description on the clipboard.
        /// </summary>
        public class SharedEventArgs : EventArgs
        {
            public SharedEventArgs(bool copiedToClipboard)
            {
                CopiedDescriptionToClipboard = copiedToClipboard;
            }

            private bool _copiedDescriptionToClipboard;
            public bool CopiedDescriptionToClipboard
            {
                get { return _copiedDescriptionToClipboard; }
                set
                {
                    if (value != _copiedDescriptionToClipboard)
                    {
                        _copiedDescriptionToClipboard = value;
                    }
                }
            }
        }

        public delegate void SharedEventHandler(SocialService service, SharedEventArgs e); 


        internal const int MaxTwitterLength = 140;

        /// <summary>
        /// Each subclass constructor sets this; left unset it keeps the enum default, Unknown.
        /// </summary>
        internal SocialNetwork SocialNetwork;

        private bool _copiedDescriptionToClipboard;

        /// <summary>
        /// the ShareUrl
        /// </summary>
        public string ShareUrl { get; set; }

        public bool ShouldCopyMessageToClipboardOnClick { get; set; }

        
        /// <summary>
        /// Every text part starts as an empty string, so no getter returns null and the
        /// IsNullOrWhiteSpace checks in ComposeUrl treat an unset part as absent.
        /// </summary>
        private string _description = "";
        private string _via = "";
        private string _imageUrl = "";
        private string _linkUrl = "";
        private string _message = "";
        private string _title = "";

        internal string LinkUrl
        {
            get { return _linkUrl; }
            set
            {
                // A null value is ignored and the previous value stays; any other value is stored
                // escaped with EscapeUriString, its '&' too, so the link's own query stays one value.
                if (value != null)
                {
                    _linkUrl = System.Uri.EscapeUriString(value).Replace("&", "%26");
                }
            }
        }
        /// <summary>
        /// Escaped like LinkUrl, so an image address with a=1&amp;b=2 in its query is stored with
        /// a=1%26b=2 and stays inside one parameter.
        /// </summary>
        internal string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (value != null)
                {
                    _imageUrl = System.Uri.EscapeUriString(value).Replace("&", "%26");
                }
            }
        }
        /// <summary>
        /// EscapeUriString escapes spaces but keeps reserved characters, and unlike LinkUrl no
        /// '&amp;' replacement follows, so an '&amp;' is stored as is.
        /// </summary>
        internal string Title
        {
            get { return _title; }
            set
            {
                if (value != null)
                {
                    _title = System.Uri.EscapeUriString(value);
                }
            }
        }
        internal string Via
        {
            get { return _via; }
            set
            {
                if (value != null)
                {
                    _via = System.Uri.EscapeUriString(value);
                }
            }
        }
        /// <summary>
        /// EscapeDataString also escapes reserved characters, so "a &amp; b" is stored as
        /// "a%20%26%20b" and can be appended as one query value.
        /// </summary>
        internal string Message
        {
            get { return _message; }
            set
            {
                if (value != null)
                {
                    _message = System.Uri.EscapeDataString(value);
                }
            }
        }

        internal string Description
        {
            get { return _description; }
            set
            {
                if (value != null)
                {
                    _description = System.Uri.EscapeDataString(value);
                }
            }
        }

        /// <summary>
        /// Records the outcome of the most recent Share call.
        /// </summary>
        public bool CopiedDescriptionToClipboard
        {
            get { return _copiedDescriptionToClipboard; }
            set
            {
                if (value != _copiedDescriptionToClipboard)
                {
                    _copiedDescriptionToClipboard = value;
                }
            }
        }

        /// <summary>
        /// composure method, every class should implement this and it should compose the ShareUrl property
        /// </summary>
        public abstract void ComposeUrl();
        
        public event SharedEventHandler Shared;
        /// <summary>
        /// Copying the delegate to a local first keeps a handler removed on another thread between
        /// the check and the call from causing a null reference.
        /// </summary>
        public void InvokeShared(SharedEventArgs e)
        {
            var handler = Shared;
            handler?.Invoke(this, e);
        }
        public void Share()
        {
            // The copy happens only when the flag is set and the instance is a GooglePlus or
            // Facebook; the Description copied is its stored, escaped form.
            if (ShouldCopyMessageToClipboardOnClick && (this is GooglePlus || this is Facebook))
            {
                Clipboard.SetText(Description);
                CopiedDescriptionToClipboard = true;
            }
            else
            {
                CopiedDescriptionToClipboard = false;
            }
            InternetHelper.OpenUrl(ShareUrl);
            // Raised after the browser is asked to open, with the value just recorded.
            InvokeShared(new SharedEventArgs(CopiedDescriptionToClipboard));
        }

        /// <summary>
        /// post a message on the specified SocialNetwork
        /// </summary>
        public abstract bool PostNow();
        
    }
}

namespace RenvaZa
{
    /// <summary>
    /// the supported networks enumarator
    /// </summary>
    public enum SocialNetwork
    {
        /// <summary>
        /// Unknown comes first, so it is zero and the default of an unset SocialNetwork field.
        /// </summary>
        Unknown,
        Facebook,
        Twitter,
        GooglePlus,
        Tumblr,
        Pinterest
    }
}
