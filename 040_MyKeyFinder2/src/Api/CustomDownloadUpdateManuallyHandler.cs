/*
 * Handles an API event that offers a manual update download. Prepare reads the url and version
 * strings from the event data. Validate accepts only an absolute http or https url.
 * ExecuteInternal asks the user on the GUI thread whether to open that url. Prepare has to run
 * before Validate, because Validate checks the stored _url.
 */
using System;
using System.Diagnostics;
using System.Windows;
using AbApi.Models;
using AbCommons.Helper;
using MyKeyFinder2.Api.AbApiHandler;
using AbApi.Helper;
using AbApi.Model.DataTransferObjects;
using AbApi.Interfaces;
using Logger = AbLog.Log;

namespace MyKeyFinder2.Api
{
    public class CustomDownloadUpdateManuallyHandler : AbApiEventHandler
    {
        private string _url;
        private string _version;

        public override void Prepare()
        {
            var data = Data.Data;
            _url = (string)data["url"];
            _version = (string)data["version"];
        }

        public override bool Validate()
        {
            Uri uriResult;
            return Uri.TryCreate(_url, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // Without a running WPF application, no dialog is shown and nothing is opened.
                if (Application.Current != null)
                {

                    var Messagebodytext = "Eine neue Version von MyKeyFinder steht zur Verfügung und kann im Kundenbereich unserer Webseite heruntergeladen werden. Möchten Sie das Update jetzt herunterladen?";
                    var Messageboxtitle = "Neue Version verfügbar";

                    // Only the exact language code "en" switches to the English text; any other
                    // value keeps the German text.
                    if (Model.Settings.Instance.Language.Equals("en"))
                    {
                        Messageboxtitle = "New version is available";
                        Messagebodytext = "A new version of MyKeyFinder is available and can be downloaded in the customer login on our website. Do you want to download it now ? ";
                    }

                    if (MessageBox.Show(Messagebodytext, Messageboxtitle, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                    {
                        Process.Start(_url);
                    }
                }
            });
        }
    }
}
