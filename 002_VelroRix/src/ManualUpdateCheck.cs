using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbCommons.Enums;
using AbFlexTrans;
using AbLog.Interfaces;
using AbSettingsKeeper;

namespace VelroRix
{
    /// <summary>
    /// An update check that a program of the older framework asks for itself: its name, version, licence and
    /// language go to the update API, whose answer tells whether a new version is out, of the same major version
    /// (an update of the installed program) or of a newer one. The event's data (url, version) is kept for the
    /// update dialog.
    /// </summary>
    public class ManualUpdateCheck
    {
        private readonly string _applicationName;
        private readonly float _version;
        private readonly LicenseTypeEnum _licenseType;
        private readonly LanguageInfo _language;

        public ManualUpdateCheck(string applicationName, float version, LicenseTypeEnum licenseType, LanguageInfo language, SettingsKeeper settingsKeeper)
        {
            _applicationName = applicationName;
            _version = version;
            _licenseType = licenseType;
            _language = language;
        }

        /// <summary>
        /// The API event that announced the update, and its data; null while no update was found.
        /// </summary>
        public AbApiEventData UpdateInfo { get; private set; }

        public ApiEventHandler UpdateEvent { get; private set; }

        /// <summary>
        /// Asks the update API and waits for its answer; an unreachable API leaves no update found.
        /// </summary>
        public void DownloadUpdateInfo()
        {
            UpdateInfo = null;
            var parameters = new NameValueCollection
            {
                { "appname", _applicationName },
                { "appversion", _version.ToString(CultureInfo.InvariantCulture) },
                { "licensetype", _licenseType.ToString().ToUpper() },
                { "language", _language == null ? null : _language.Culture }
            };
            var call = new AbApiCall(AbLog.Log.Instance, false)
            {
                Settings = new AbApiRequestSettings(parameters, null, null),
                ResponseExecution = new AbApiResponseExecution(new Dictionary<ApiEventHandler, IAbApiEventHandler>
                {
                    { ApiEventHandler.DownloadUpdate, new Found(this, ApiEventHandler.DownloadUpdate) },
                    { ApiEventHandler.DownloadUpdateManually, new Found(this, ApiEventHandler.DownloadUpdateManually) }
                })
            };
            call.Call().Wait();
        }

        /// <summary>
        /// A version of a newer major version is out (a new product version, installed by hand).
        /// </summary>
        public bool HasMajorUpdate()
        {
            return UpdateInfo != null && UpdateEvent == ApiEventHandler.DownloadUpdateManually;
        }

        /// <summary>
        /// A newer version of the installed major version is out.
        /// </summary>
        public bool HasSettingsUpdate()
        {
            return UpdateInfo != null && UpdateEvent == ApiEventHandler.DownloadUpdate;
        }

        private class Found : IAbApiEventHandler
        {
            private readonly ManualUpdateCheck _check;
            private readonly ApiEventHandler _event;

            public Found(ManualUpdateCheck check, ApiEventHandler apiEvent)
            {
                _check = check;
                _event = apiEvent;
            }

            public IAbLog Logger { get; set; }

            public void Execute(AbApiEventData eventData)
            {
                _check.UpdateEvent = _event;
                _check.UpdateInfo = eventData;
            }
        }
    }
}
