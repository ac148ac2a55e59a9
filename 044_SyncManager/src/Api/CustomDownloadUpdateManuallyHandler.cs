using System;
using System.Windows;
using AbApi.Models;
using AbCommons.Helper;
using AbLanguage;

namespace SyncManager.Api
{
    /// <summary>
    /// Handles the update API's DownloadUpdateManually event: asks the user whether to open the download page of the
    /// new version.
    /// </summary>
    public class CustomDownloadUpdateManuallyHandler : AbApiEventHandler
    {
        private string _url;

        public override void Prepare()
        {
            _url = (string)Data.Data["url"];
        }

        /// <summary>
        /// Only absolute http or https addresses are opened.
        /// </summary>
        public override bool Validate()
        {
            return Uri.TryCreate(_url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public override void ExecuteInternal()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (Application.Current != null && MessageBox.Show(LanguageHelper.Instance.GetTranslation(Data.AppName, "UpdateManuallyText"),
                        LanguageHelper.Instance.GetTranslation(Data.AppName, "UpdateManuallyTitle"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    InternetHelper.OpenUrl(_url);
                }
            });
        }
    }
}
