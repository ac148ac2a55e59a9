using System.Collections.Specialized;
using AbApi.Models;
using AbApi.Model.DataTransferObjects;

namespace MyKeyFinder2.Api
{
    internal class MyKeyFinder2RequestSettings : AbApiRequestSettings
    {
        /// <summary>
        /// The user's id and email are passed to the base settings; both stay null while no user is registered.
        /// </summary>
        public MyKeyFinder2RequestSettings(NameValueCollection callParameters, User user) : base(callParameters, user?.AbUserId, user?.Email)
        {
            AddCustomRequestSetting("test", true);
        }
    }
}
