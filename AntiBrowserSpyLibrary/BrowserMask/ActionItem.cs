using System;
using AntiBrowserSpyLibrary.Manager;

namespace AntiBrowserSpyLibrary.BrowserMask
{
    /// <summary>
    /// One entry of the action list: what happened to which browser, and when.
    /// </summary>
    public class ActionItem
    {
        public ActionItem(BrowserType browserType, string text)
        {
            Time = DateTime.Now;
            BrowserType = browserType;
            Text = text;
        }

        public DateTime Time { get; }

        public BrowserType BrowserType { get; }

        public string Text { get; }
    }
}
