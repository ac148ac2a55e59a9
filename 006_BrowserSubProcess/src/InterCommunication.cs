using System;
using System.Windows.Forms;
using AbLog;
using CalneVex;
using CommunicationHandling;
using Newtonsoft.Json;

namespace BrowserSubProcess {
    /// <summary>
    /// The tab process's messages to the main window: each is an <see cref="EventHandlingObject"/> as JSON, sent to
    /// the main window's message receiver. A message that can't be sent is logged, and the tab goes on.
    /// </summary>
    public class InterCommunication {
        /// <summary>The name the main window's message receiver listens under; nothing is sent while it is unset.</summary>
        public static string ChannelWPF;

        private static readonly InterCommunication instance = new InterCommunication();
        private readonly object sendLock = new object();

        public static InterCommunication getInstance() {
            return instance;
        }

        public void SendTypeMessage(string channel, EventHandlingObject.EventType type, params string[] values) {
            if (String.IsNullOrEmpty(channel)) {
                return;
            }
            try {
                lock (sendLock) {
                    MessageSender.SendMessage(channel, JsonConvert.SerializeObject(new EventHandlingObject(type, values)));
                }
            }
            catch (Exception e) {
                Log.Error("could not send " + type + " to " + channel, e);
            }
        }

        public void sendTabTextChanged(string text, string id, int code) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.TABTEXTCHANGED, id, text, code.ToString());
        }

        public void sendLoadingState(bool isLoading, string id) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.LOADINGSTATE, id, isLoading.ToString());
        }

        public void sendSetFullScreen(bool fullscreen) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.SETFULLSCREEN, fullscreen.ToString());
        }

        /// <summary>Opens the url in a new selected tab and tells the main window; without newTab, in the selected tab.</summary>
        public void createTabAndSendItToWPF(string url, WebBrowserWrapper.BrowserType browserType, bool newTab) {
            if (!newTab) {
                BrowserWrapperHandling.getSelectedBrowser().browser.Load(url);
                return;
            }
            WebBrowserWrapper wbw = null;
            Program.mainForm.Invoke((MethodInvoker)delegate {
                wbw = BrowserWrapperHandling.createBrowser(url, browserType);
                Program.mainForm.showBrowser(wbw.browser);
            });
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.CREATETAB, wbw.id, url, browserType.ToString());
        }

        public void sendCloseTabToWPFandCloseTab(string id) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.CLOSETAB, id);
            BrowserWrapperHandling.closeBrowser(id);
        }

        public void sendWhiteListAndFavorite(string domain, string url, string title, bool isPossibleMalware) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.WHITELISTANDFAVORITE, domain, url, title, isPossibleMalware.ToString());
        }

        /// <summary>The main window shows a message box with the texts of these language keys.</summary>
        public void sendMessageBox(string titleKey, string textKey) {
            SendTypeMessage(ChannelWPF, EventHandlingObject.EventType.MESSAGEBOX, titleKey, textKey);
        }
    }
}
