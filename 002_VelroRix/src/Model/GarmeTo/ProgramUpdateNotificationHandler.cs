/*
 * Turns an update notification's payload into a VersionInfo for one item and hands it to
 * UpdateManager, then logs the found and installed versions. Prepare reads "url" and "version"
 * from Data.Data, Validate accepts only absolute http or https URLs, and ExecuteInternal builds
 * the VersionInfo, so the later two depend on Prepare having filled the fields first.
 */
using System;
using System.Net.Cache;
using Microsoft.Win32;
using VelroRix.Model.Items;
using AbCommons.Helper;
using AbCommons.Models;
using PrinoTia.Helper;
using AbDefault;
using Newtonsoft.Json.Linq;
using AbApi.Models;
using System.Globalization;
using System.Windows;

namespace VelroRix.Model.GarmeTo
{
    public class ProgramUpdateNotificationHandler : AbApiEventHandler
    {
        /// <summary>
        /// Passed unchanged to UpdateManager; -1 is the default when the caller gives no id.
        /// </summary>
        private readonly int _notificationId;
        private readonly BaseItem _baseItem;
        private string _url;
        private string _version;

        public ProgramUpdateNotificationHandler(BaseItem baseItem, int notificationId = -1)
        {
            this._baseItem = baseItem;
            this._notificationId = notificationId;
        }

        public override void Prepare()
        {
            var data = Data.Data;
            _url = (string)data["url"];
            _version = (string)data["version"];
        }

        public override bool Validate()
        {
            if (!Uri.TryCreate(_url, UriKind.Absolute, out var uriResult)) return false;
            return uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps;
        }

        public override void ExecuteInternal()
        {
            // The version is parsed with the invariant culture, so "2.5" gives 2.5 on any locale;
            // a non-numeric version throws FormatException here, since Validate checks only the
            // URL.
            var vi = new VersionInfo(double.Parse(_version, CultureInfo.InvariantCulture), -1, null)
            {
                DownloadUrl = _url
            };
            UpdateManager.Instance.ProcessUpdateVersionInfo(_baseItem, _notificationId, vi);
            AbstractApplication.Log.Info("Update (Version: " + vi.DisplayVersion + ") found for " + _baseItem.Name + "(Version: " + _baseItem.Program.InstalledVersionInfo.DisplayVersion + ")");
        }
    }
}
