using AbApi.Model.DataTransferObjects;
using PrinoTia.IoC;

namespace PrinoTia.Model.Api
{
    public static class RegistrationApi
    {
        /// <summary>
        /// The locally stored user as the update API takes it; null while no user is stored.
        /// </summary>
        public static User GetUser()
        {
            var user = PrinoTiaContainer.RegistrationManager.GetUser();
            return user == null ? null : new User { AbUserId = user.AbUserId, Email = user.Email };
        }
    }
}
