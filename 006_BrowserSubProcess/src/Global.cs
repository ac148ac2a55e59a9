/*
 * Holds process-wide browser settings and state in static fields, and builds the HTML shown in
 * place of a page when navigation ends in an error or needs a yes/no decision. createErrorPage and
 * createYesNoErrorPage render HTML from getErrorPage or getYesNoPage into the browser's focused
 * frame under the requested URL. They then report a new tab title to the main window through
 * InterCommunication, but only when the browser maps to a wrapper with a non-blank id. The yes/no
 * variant also records its generated link target in whitelistErrorHashes before the page loads.
 * setProxy applies a fixed proxy preference to a browser's request context on the CEF UI thread.
 */
using System;
using System.Collections.Generic;
using LanleTor;
using CefSharp;
using CefSharp.WinForms;
using BrowserSubProcess.Downloads;
using Newtonsoft.Json;

namespace BrowserSubProcess {
    /// <summary>
    /// Every member is static, so all code in this process shares one copy of each value, and
    /// nothing here synchronises reads and writes across threads.
    /// </summary>
    class Global {
        public static Proxy currentProxy = null;

        //Stores the last entered URL in the complete window (not only the current tab)
        public static string lastEnteredUrl = null;

        //Stores the currently entered URL in the complete window (not only the current tab)
        public static string currentEnteredUrl = null;

        //A timeout for the authentication requests
        public static int connectionTimeoutInSeconds = 120;
        public static bool useConnectionTimeout = false;

        //Saves the Username the user has to enter while connecting to a new proxy
        public static string proxyUsername = null;

        //Shows how a error page with a question should look like
        public enum yesnoErrorPageType {
            /// <summary>
            /// The numeric value, not the name, is written into the link host that
            /// createYesNoErrorPage generates, so renumbering these members changes the links those
            /// pages produce.
            /// </summary>
            asktoadd = 1,
            reallyadd = 0
        }

        /// <summary>
        /// Has no initializer, so it stays null until some caller assigns it.
        /// </summary>
        public static string defaultUrl;
        private static string _downloadLocation = null;
        public static string defaultDownloadLocation {
            get {
                if (String.IsNullOrWhiteSpace(_downloadLocation)) {
                    _downloadLocation = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads";
                }

                return _downloadLocation;
            }
            set {
                _downloadLocation = value;
            }
        }
        /// <summary>
        /// Created once during type initialization and shared by every caller of Global.
        /// </summary>
        public static SecureDownloads secureDownloads = new SecureDownloads();
        public static bool bankingmode = false;
        public static string defaultSearchEngineReplacer = "###";
        public static bool allowUnsecureCertificate = true;
        public static string defaultSearchEngineUrl = "";
        public static bool useSearchEngineOn404 = true;
        public static string proxyPassword = null;
        public static bool createNewTabOnLinkOpen = true;
        public static bool ranomizeUserAgent = true;
        public static bool alwaysAskForDownloadLocation = true;
        public static bool blockPopUps = false;
        public static bool enableFlash = false;
        /// <summary>
        /// Builds a bare centred page with the title as a heading and the message below it. Both
        /// are HTML-encoded, so markup in them shows as literal text: a title of "&lt;b&gt;"
        /// renders as the characters &amp;lt;b&amp;gt;.
        /// </summary>
        public static string getErrorPage(string title, string message) {

            var html = "<html><body><center><h2>" + System.Net.WebUtility.HtmlEncode(title) + "</h2><br/>" + System.Net.WebUtility.HtmlEncode(message) +
                       "</center></body></html>";

            return html;
        }
        public static HashSet<string> whitelistErrorHashes = new HashSet<string>();
        /// <summary>
        /// Builds the page as one template string with #…# placeholders, then fills them in
        /// afterwards with Replace. The two CSS classes ok and notok each carry an inline SVG
        /// background image, and the #fish# placeholder picks which class the top div gets. The
        /// openhide script hides both links before navigating, so the user cannot click a second
        /// choice while the first one loads.
        /// </summary>
        public static string getYesNoPage(string title, string messagetext, string yes, string no, string yesbuttonhash, bool isphishing) {
            string body = "<html style='background-color:#4c4c4c;'>" +
                          "<head>" +
                          "	<style>" +
                          "		a{color: #FFFFFF;text-decoration: none;}" +
                          "		*{" +
                          "		font-family:sans-serif;" +
                          "		}" +
                          "		"+
                          "		.ok {" +
                          "\t      background-repeat: no-repeat;" +
                          "\t\t  height:20%;width:100%;" +
                          "\t\t  background-image: url(\"data:image/svg+xml;charset=utf8,%3C?xml version='1.0' encoding='utf-8'?%3E%3C!-- Generator: Adobe Illustrator 19.2.1, SVG Export Plug-In . SVG Version: 6.00 Build 0) --%3E%3C!DOCTYPE svg PUBLIC '-//W3C//DTD SVG 1.1//EN' 'http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd'%3E%3Csvg version='1.1' id='Layer_1' xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' x='0px' y='0px' viewBox='0 0 752 183.8' style='enable-background:new 0 0 752 183.8;' xml:space='preserve'%3E%3Cstyle type='text/css'%3E .st0{fill:%23E8ECED;} .st1{fill:%23333333;} .st2{fill:%23FFFFFF;} .st3{fill:%23324A5E;} .st4{fill:%23B6B6B6;} .st5{fill:%239D9D9D;} .st6{fill:%23565659;} .st7{fill:%23AED5F3;} .st8{fill:%23FF5023;} .st9{fill:%23BF3C1A;} .st10{fill:%23FFF8DA;} .st11{font-family:'MyriadPro-Regular';} .st12{font-size:60px;} .st13{fill:none;stroke:%2341BA91;stroke-width:5;stroke-miterlimit:10;} .st14{fill:%2341BA91;} %3C/style%3E%3Cpath class='st0' d='M528.2,47.6v124.2c0,1,0.8,1.7,1.7,1.7h209.4c1,0,1.7-0.8,1.7-1.7V47.6H528.2z'/%3E%3Cpath class='st1' d='M741.1,49.3V28.2c0-6-4.9-10.9-10.9-10.9H539c-6,0-10.9,4.9-10.9,10.9v21.1C528.1,49.3,741.1,49.3,741.1,49.3z' /%3E%3Cpath class='st2' d='M654.5,41H550.1c-4.3,0-7.7-3.5-7.7-7.7l0,0c0-4.3,3.5-7.7,7.7-7.7h104.4c4.3,0,7.7,3.5,7.7,7.7l0,0 C662.2,37.6,658.7,41,654.5,41z'/%3E%3Cg%3E%3Cpath class='st3' d='M550.6,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L550.6,36.2z'/%3E%3Cpath class='st3' d='M559.7,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L559.7,36.2z'/%3E%3Cpath class='st3' d='M568.7,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L568.7,36.2z'/%3E%3C/g%3E%3Crect x='76.9' y='147.4' class='st1' width='57.1' height='22.9'/%3E%3Crect x='54' y='164.6' class='st4' width='106.7' height='11.4'/%3E%3Crect x='107.3' y='164.6' class='st5' width='53.3' height='11.4'/%3E%3Crect x='14' y='127.2' class='st4' width='186.7' height='21'/%3E%3Crect x='107.3' y='127.2' class='st5' width='93.3' height='21'/%3E%3Crect x='14' y='11' class='st6' width='186.7' height='121.9'/%3E%3Crect x='107.3' y='11' class='st1' width='93.3' height='121.9'/%3E%3Crect x='23.5' y='20.6' class='st7' width='167.6' height='99'/%3E%3Cpath class='st8' d='M131.4,99.1H84.5v-6.4c0-12.9,10.5-23.5,23.5-23.5c12.9,0,23.5,10.5,23.5,23.5L131.4,99.1L131.4,99.1z'/%3E%3Cpath class='st9' d='M108,69.3v29.9h23.5v-6.4C131.4,79.8,120.9,69.3,108,69.3z'/%3E%3Cpath class='st2' d='M108,77.8c-10.6,0-19.2-8.6-19.2-19.2s8.6-19.2,19.2-19.2s19.2,8.6,19.2,19.2S118.6,77.8,108,77.8z'/%3E%3Cpath class='st10' d='M108,39.4c10.6,0,19.2,8.6,19.2,19.2s-8.6,19.2-19.2,19.2'/%3E%3Ctext transform='matrix(1 0 0 1 212.9893 121.4174)' class='st1 st11 st12'%3E-----%3C/text%3E%3Ctext transform='matrix(1 0 0 1 424.1223 121.4174)' class='st1 st11 st12'%3E-----%3C/text%3E%3Cg%3E%3Cpath d='M366.2,46.4c6.1,5.7,16.2,12.1,30.7,12.1h12.8v22.8c0,18.5-6.3,34.7-18.7,48.1c-9.1,9.8-19.2,15.5-24.9,17.8 c-5.7-2.4-15.8-8-24.9-17.8c-12.4-13.4-18.7-29.6-18.7-48.1V58.5h12.8C350,58.5,360.1,52.1,366.2,46.4 M366.2,35.6 c-0.8,0-1.7,0.4-2.3,1.1c-4,4.8-13.2,13.4-28.4,13.4h-17c-2.3,0-4.2,1.9-4.2,4.2v27c0,47.7,38.4,70.6,51.9,74.7 c13.5-4.2,51.9-27,51.9-74.7v-27c0-2.3-1.9-4.2-4.2-4.2h-17c-15.2,0-24.5-8.6-28.4-13.4C367.9,36,367,35.6,366.2,35.6L366.2,35.6z' /%3E%3C/g%3E%3Cg%3E%3Cpath d='M377,91.4c-2-2-3.9-3.7-5.4-6.2c-0.3-0.6-0.8-0.4-1.4-0.4c-2.7,0-5.3,0-7.9,0c-0.5,0-1-0.3-1.3,0.2c-1.7,3.1-4.5,5.4-6.8,8 c-5.9,6.6-8.3,14.3-7.5,23.1c1,11.1,38.4,11,39-0.2C386.4,106.4,383.7,98.2,377,91.4z M367.9,113.8c-2.3,0-4.4-0.7-5.9-2.3 c-1.1-1.2-1.8-2.7-2.1-4.7H358v-3h1.4h0.5h0H358v-3h2c0.3-1,1.2-3.2,2.4-4.4c1.5-1.5,3.3-2.2,5.7-2.2c1.7,0,3,0.6,3.8,1l-0.6,2 c-0.7-0.4-1.9-0.8-3.2-0.8c-1.6,0-2.8,0.1-3.8,1.1c-0.9,0.8-1.4,3.2-1.7,3.2h7.4v3h-7.6l0,0.1l0-0.1h7.6v3h-7.5 c0.2,0,0.8,2.7,1.6,3.5c1.1,1.1,2.5,1.6,4.1,1.6c1.5,0,2.9-0.6,3.5-1l0.5,1.8C371.3,113.3,369.8,113.8,367.9,113.8z'/%3E%3Cpath d='M366.1,79.8c-1.6,0-3.3,0-4.9,0c-0.8,0-1.4,0.5-1.4,1.4c-0.1,0.8,0.6,1.2,1.3,1.2c3.3,0.1,6.5,0.1,9.7,0 c0.8,0,1.5-0.4,1.5-1.2c0-1-0.7-1.4-1.5-1.4C369.3,79.8,367.7,79.8,366.1,79.8z'/%3E%3Cpath d='M360.7,78.1c0.2,0.6,0.6,0.7,1.2,0.7c2.9,0,5.8-0.1,8.6,0c0.6,0,0.9-0.3,1.1-0.8c0.8-1.6,1.5-3.1,2.3-4.7 c0.3-0.8,0.4-1.6-0.6-2.2c-1.4-0.8-1.3,1-6.4,0.5c-1.5-0.2-2.5-1.3-3.6-2.1c-1.5-1.2-3.1-1.4-4.9-0.6c-1,0.5-1.5,1.2-0.9,2.3 C358.7,73.5,359.7,75.9,360.7,78.1z'/%3E%3C/g%3E%3Ccircle class='st13' cx='634' cy='110.3' r='46'/%3E%3Cpath class='st14' d='M654.5,111.7c1.8-0.6,3.6-1.6,5-3.1c5-5,4.3-13.6,4.2-14l-0.1-1.1l-1.1-0.1c0,0-0.6-0.1-1.5-0.1 c-3.1,0-8.7,0.6-12.5,4.3c-2.1,2.1-3.2,4.9-3.8,7.5c-3.1-2.5-7.3-5.2-12-6.7c0.2-2.1,0.1-3.7,0.1-3.8l-0.1-1.1l-1.1-0.1 c0,0-0.6-0.1-1.5-0.1c-3.1,0-8.7,0.6-12.5,4.3c-0.5,0.5-0.9,1-1.3,1.5c-8.6,3.7-13.5,11.5-13.8,11.9l-0.4,0.7l0.4,0.7 c0.3,0.6,8.7,13.8,22.8,13.8c7.9,0,14.8-4.1,19.4-7.9c0.6,2.5,1.6,5.2,3.7,7.2c3.7,3.7,9.4,4.3,12.5,4.3c0.9,0,1.5-0.1,1.5-0.1 l1.1-0.1l0.1-1.1c0-0.4,0.8-8.9-4.2-14C658,113.3,656.3,112.3,654.5,111.7z M615,111.4c-1.3,0-2.4-1.1-2.4-2.4 c0-1.3,1.1-2.4,2.4-2.4c1.3,0,2.4,1.1,2.4,2.4C617.4,110.3,616.3,111.4,615,111.4z'/%3E%3C/svg%3E\");" +
                          "\t\t}" +
                          "		.notok {" +
                          "\t\t  background-repeat: no-repeat;" +
                          "\t\t  height:20%;width:100%;" +
                          "\t\t  background-image: url(\"data:image/svg+xml;charset=utf8,%3C?xml version='1.0' encoding='utf-8'?%3E%3C!-- Generator: Adobe Illustrator 19.2.1, SVG Export Plug-In . SVG Version: 6.00 Build 0) --%3E%3C!DOCTYPE svg PUBLIC '-//W3C//DTD SVG 1.1//EN' 'http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd'%3E%3Csvg version='1.1' id='Layer_1' xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' x='0px' y='0px' viewBox='0 0 752 183.8' style='enable-background:new 0 0 752 183.8;' xml:space='preserve'%3E%3Cstyle type='text/css'%3E .st0{fill:%23E8ECED;} .st1{fill:%23333333;} .st2{fill:%23FFFFFF;} .st3{fill:%23324A5E;} .st4{fill:%23B6B6B6;} .st5{fill:%239D9D9D;} .st6{fill:%23565659;} .st7{fill:%23AED5F3;} .st8{fill:%23FF5023;} .st9{fill:%23BF3C1A;} .st10{fill:%23FFF8DA;} .st11{font-family:'MyriadPro-Regular';} .st12{font-size:60px;} .st13{fill:none;stroke:%23FE2D34;stroke-width:5;stroke-miterlimit:10;} .st14{fill:%23FE2D34;} %3C/style%3E%3Cpath class='st0' d='M528.2,47.6v124.2c0,1,0.8,1.7,1.7,1.7h209.4c1,0,1.7-0.8,1.7-1.7V47.6H528.2z'/%3E%3Cpath class='st1' d='M741.1,49.3V28.2c0-6-4.9-10.9-10.9-10.9H539c-6,0-10.9,4.9-10.9,10.9v21.1C528.1,49.3,741.1,49.3,741.1,49.3z' /%3E%3Cpath class='st2' d='M654.5,41H550.1c-4.3,0-7.7-3.5-7.7-7.7l0,0c0-4.3,3.5-7.7,7.7-7.7h104.4c4.3,0,7.7,3.5,7.7,7.7l0,0 C662.2,37.6,658.7,41,654.5,41z'/%3E%3Cg%3E%3Cpath class='st3' d='M550.6,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L550.6,36.2z'/%3E%3Cpath class='st3' d='M559.7,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L559.7,36.2z'/%3E%3Cpath class='st3' d='M568.7,36.2h-1.5l-1.9-5.4h1.5l1,3.3l1-3.3h1.5l1,3.3l1-3.3h1.5l-1.9,5.4h-1.5l-1-3L568.7,36.2z'/%3E%3C/g%3E%3Crect x='76.9' y='147.4' class='st1' width='57.1' height='22.9'/%3E%3Crect x='54' y='164.6' class='st4' width='106.7' height='11.4'/%3E%3Crect x='107.3' y='164.6' class='st5' width='53.3' height='11.4'/%3E%3Crect x='14' y='127.2' class='st4' width='186.7' height='21'/%3E%3Crect x='107.3' y='127.2' class='st5' width='93.3' height='21'/%3E%3Crect x='14' y='11' class='st6' width='186.7' height='121.9'/%3E%3Crect x='107.3' y='11' class='st1' width='93.3' height='121.9'/%3E%3Crect x='23.5' y='20.6' class='st7' width='167.6' height='99'/%3E%3Cpath class='st8' d='M131.4,99.1H84.5v-6.4c0-12.9,10.5-23.5,23.5-23.5c12.9,0,23.5,10.5,23.5,23.5L131.4,99.1L131.4,99.1z'/%3E%3Cpath class='st9' d='M108,69.3v29.9h23.5v-6.4C131.4,79.8,120.9,69.3,108,69.3z'/%3E%3Cpath class='st2' d='M108,77.8c-10.6,0-19.2-8.6-19.2-19.2s8.6-19.2,19.2-19.2s19.2,8.6,19.2,19.2S118.6,77.8,108,77.8z'/%3E%3Cpath class='st10' d='M108,39.4c10.6,0,19.2,8.6,19.2,19.2s-8.6,19.2-19.2,19.2'/%3E%3Ctext transform='matrix(1 0 0 1 212.9893 121.4174)' class='st1 st11 st12'%3E-----%3C/text%3E%3Ctext transform='matrix(1 0 0 1 424.1223 121.4174)' class='st1 st11 st12'%3E-----%3C/text%3E%3Cg%3E%3Cpath d='M366.2,46.4c6.1,5.7,16.2,12.1,30.7,12.1h12.8v22.8c0,18.5-6.3,34.7-18.7,48.1c-9.1,9.8-19.2,15.5-24.9,17.8 c-5.7-2.4-15.8-8-24.9-17.8c-12.4-13.4-18.7-29.6-18.7-48.1V58.5h12.8C350,58.5,360.1,52.1,366.2,46.4 M366.2,35.6 c-0.8,0-1.7,0.4-2.3,1.1c-4,4.8-13.2,13.4-28.4,13.4h-17c-2.3,0-4.2,1.9-4.2,4.2v27c0,47.7,38.4,70.6,51.9,74.7 c13.5-4.2,51.9-27,51.9-74.7v-27c0-2.3-1.9-4.2-4.2-4.2h-17c-15.2,0-24.5-8.6-28.4-13.4C367.9,36,367,35.6,366.2,35.6L366.2,35.6z' /%3E%3C/g%3E%3Cg%3E%3Cpath d='M377,91.4c-2-2-3.9-3.7-5.4-6.2c-0.3-0.6-0.8-0.4-1.4-0.4c-2.7,0-5.3,0-7.9,0c-0.5,0-1-0.3-1.3,0.2c-1.7,3.1-4.5,5.4-6.8,8 c-5.9,6.6-8.3,14.3-7.5,23.1c1,11.1,38.4,11,39-0.2C386.4,106.4,383.7,98.2,377,91.4z M367.9,113.8c-2.3,0-4.4-0.7-5.9-2.3 c-1.1-1.2-1.8-2.7-2.1-4.7H358v-3h1.4h0.5h0H358v-3h2c0.3-1,1.2-3.2,2.4-4.4c1.5-1.5,3.3-2.2,5.7-2.2c1.7,0,3,0.6,3.8,1l-0.6,2 c-0.7-0.4-1.9-0.8-3.2-0.8c-1.6,0-2.8,0.1-3.8,1.1c-0.9,0.8-1.4,3.2-1.7,3.2h7.4v3h-7.6l0,0.1l0-0.1h7.6v3h-7.5 c0.2,0,0.8,2.7,1.6,3.5c1.1,1.1,2.5,1.6,4.1,1.6c1.5,0,2.9-0.6,3.5-1l0.5,1.8C371.3,113.3,369.8,113.8,367.9,113.8z'/%3E%3Cpath d='M366.1,79.8c-1.6,0-3.3,0-4.9,0c-0.8,0-1.4,0.5-1.4,1.4c-0.1,0.8,0.6,1.2,1.3,1.2c3.3,0.1,6.5,0.1,9.7,0 c0.8,0,1.5-0.4,1.5-1.2c0-1-0.7-1.4-1.5-1.4C369.3,79.8,367.7,79.8,366.1,79.8z'/%3E%3Cpath d='M360.7,78.1c0.2,0.6,0.6,0.7,1.2,0.7c2.9,0,5.8-0.1,8.6,0c0.6,0,0.9-0.3,1.1-0.8c0.8-1.6,1.5-3.1,2.3-4.7 c0.3-0.8,0.4-1.6-0.6-2.2c-1.4-0.8-1.3,1-6.4,0.5c-1.5-0.2-2.5-1.3-3.6-2.1c-1.5-1.2-3.1-1.4-4.9-0.6c-1,0.5-1.5,1.2-0.9,2.3 C358.7,73.5,359.7,75.9,360.7,78.1z'/%3E%3C/g%3E%3Ccircle class='st13' cx='634' cy='110.3' r='46'/%3E%3Cpath class='st14' d='M654.5,111.7c1.8-0.6,3.6-1.6,5-3.1c5-5,4.3-13.6,4.2-14l-0.1-1.1l-1.1-0.1c0,0-0.6-0.1-1.5-0.1 c-3.1,0-8.7,0.6-12.5,4.3c-2.1,2.1-3.2,4.9-3.8,7.5c-3.1-2.5-7.3-5.2-12-6.7c0.2-2.1,0.1-3.7,0.1-3.8l-0.1-1.1l-1.1-0.1 c0,0-0.6-0.1-1.5-0.1c-3.1,0-8.7,0.6-12.5,4.3c-0.5,0.5-0.9,1-1.3,1.5c-8.6,3.7-13.5,11.5-13.8,11.9l-0.4,0.7l0.4,0.7 c0.3,0.6,8.7,13.8,22.8,13.8c7.9,0,14.8-4.1,19.4-7.9c0.6,2.5,1.6,5.2,3.7,7.2c3.7,3.7,9.4,4.3,12.5,4.3c0.9,0,1.5-0.1,1.5-0.1 l1.1-0.1l0.1-1.1c0-0.4,0.8-8.9-4.2-14C658,113.3,656.3,112.3,654.5,111.7z M615,111.4c-1.3,0-2.4-1.1-2.4-2.4 c0-1.3,1.1-2.4,2.4-2.4c1.3,0,2.4,1.1,2.4,2.4C617.4,110.3,616.3,111.4,615,111.4z'/%3E%3C/svg%3E\");" +
                          "\t\t}"+
                          "    </style>" +
                          "\t\t<script language='javascript' type='application/javascript'>" +
                          "\t\tfunction openhide(url) {" +
                          "\t\t\t document.getElementById('l1').style.display='none';" +
                          "\t\t\t document.getElementById('l2').style.display='none';" +
                          "\t\t\t window.location.assign(url);" +
                          "\t\t}" +
                          "\t</script>" +
                          "\t</head>" +
                          "<body>" +
                          "<div style='position: absolute;top:50%;left:50%; height:70%;width:40%;margin:-15% 0 0-20%;" +
                          "border:1px black solid; background-color:white;'>" +
                          "	<div style='display:block;margin:0 auto; padding-top:20;min-width:300px;max-width:500px;' class='#fish#'></div>"+
                          "		<div style='font-size:22px;font-weight:bold;text-align:center;margin:0 auto;padding-top:5px;'>#title#</div>" +
                          "	<div style='font-size:18px;font-weight:normal;text-align:center;margin:0 auto;padding-top:20px;'>#description#</div>" +
                          "	<div style='font-size:18px;font-weight:normal;text-align:center;margin:0 auto;padding-top:20px;'>" +
                          "	<div style='display:block;margin:0 auto;width:100%;'>" +
                          "		 <a style='background-color:08cc97;padding:6px 15px 6px 15px;" +
                          "margin-right:10px;border:0px solid black;text-align:center;font-size:16px;'" +
                          "href='javascript:openhide(\"#l1#\");' id='l1'>#l1text#</a>" +
                          "		 <a style='background-color:08cc97;padding:6px 15px 6px 15px;" +
                          "border:0px solid black;text-align:center;font-size:16px;' " +
                          "href='javascript:openhide(\"#l2#\");' id='l2'>#l2text#</a>" +
                          "	</div>" +
                          "</div></body></html>";

            // Chooses the notok image class for a phishing warning and the ok class otherwise.
            // This runs before the text replacements below.
            if (isphishing)
                body = body.Replace("#fish#", "notok");
            else
                body = body.Replace("#fish#", "ok");
            // The visible texts are HTML-encoded so that markup in them cannot alter the page.
            body = body.Replace("#title#", System.Net.WebUtility.HtmlEncode(title));
            body = body.Replace("#description#", System.Net.WebUtility.HtmlEncode(messagetext));
            body = body.Replace("#l1text#", System.Net.WebUtility.HtmlEncode(yes));
            body = body.Replace("#l2text#", System.Net.WebUtility.HtmlEncode(no));
            body = body.Replace("#l1#", "http://" + yesbuttonhash);
            body = body.Replace("#l2#", "http://" + yesbuttonhash+"_");


            return body;
        }
        
        

        /// <summary>
        /// Runs its body on the CEF UI thread through UIThreadTaskFactory. Because it is async
        /// void, callers cannot await it or observe any exception it throws.
        /// </summary>
        private static async void setProxy(ChromiumWebBrowser browser, string url) {
            await Cef.UIThreadTaskFactory.StartNew(delegate {
                // A browser without a request context gets a new one here, so rc below is never
                // null.
                if (browser.RequestContext == null) {
                    browser.RequestContext = new RequestContext();
                }

                var rc = browser.RequestContext;
                var values = new Dictionary<string, object>();
                // Builds Chromium's proxy preference dictionary: the "fixed_servers" mode sends
                // requests through the single server named in "server". SetPreference reports
                // problems through its return value and errorMessage, and this code reads neither.
                values.Add("mode", "fixed_servers");
                values.Add("server", "https://proxy-1.sample-host.example:2095");
                string errorMessage;
                rc.SetPreference("proxy", values, out errorMessage);
            });
        }

        public static void createYesNoErrorPage(IBrowser browser, string url, string title, string description,
            string yes, string no, yesnoErrorPageType type, bool isphishing) {
            // The host is "h", the current tick count, "o", the numeric page type, then "o.de".
            // For example, ticks 500 with type asktoadd (1) gives h500o1o.de.
            string yesbutton = "h" + DateTime.Now.Ticks.ToString() + "o" + ((int)type).ToString()+"o.de";
            // The target is registered before the page loads, so it is already in the set by the
            // time the user can click the yes link.
            Global.whitelistErrorHashes.Add("http://" + yesbutton);
            // LoadStringForUrl shows the generated HTML while keeping url as the frame's address,
            // so the page appears to belong to the requested URL.
            browser.FocusedFrame.LoadStringForUrl(getYesNoPage(title,description, yes,no,yesbutton, isphishing),url);

            //Send updated tabText to the main-window
           string tabCefId = null;
           // The wrapper lookup can fail. Without a wrapper, or with a blank id, no tab-title
           // message is sent.
           var wbw = BrowserWrapperHandling.getBrowser(browser);
           if(wbw != null)
               tabCefId = wbw.id;

           if (!String.IsNullOrWhiteSpace(tabCefId)) {
               // The tab title is a localized fixed text, not the page title passed in.
               InterCommunication.getInstance().sendTabTextChanged(LanguageHelper.g("banking.whitelisterror"), tabCefId, 400);
           }
        }

        /// <summary>
        /// Renders the plain error page into the focused frame under the requested URL, then reuses
        /// the same wrapper lookup as createYesNoErrorPage to update the tab title.
        /// </summary>
        public static void createErrorPage(IBrowser browser, string url, string title, string description){
            browser.FocusedFrame.LoadStringForUrl(getErrorPage(title, description), url);

            //Send updated tabText to the main-window
            string tabCefId = null;
            var wbw = BrowserWrapperHandling.getBrowser(browser);
            if (wbw != null)
                tabCefId = wbw.id;

            if (!String.IsNullOrWhiteSpace(tabCefId)) {
                // Here the tab title is the error page's own title, unlike the localized fixed
                // text used by the yes/no page.
                InterCommunication.getInstance().sendTabTextChanged(title, tabCefId, 400);
            }
        }
    }
}
