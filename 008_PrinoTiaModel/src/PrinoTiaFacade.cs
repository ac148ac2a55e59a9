using PrinoTia.IoC;

namespace PrinoTia
{
    /// <summary>
    /// The locally stored user, for programs that send it along; null while no user is stored.
    /// </summary>
    public static class PrinoTiaFacade
    {
        public static string GetUserId()
        {
            return PrinoTiaContainer.RegistrationManager.GetUser()?.AbUserId;
        }

        public static string GetUserEmail()
        {
            return PrinoTiaContainer.RegistrationManager.GetUser()?.Email;
        }
    }
}
