// Stand-in for the sign-in (registration) service that the registration dialog asks: it never registers anyone.
namespace AbWpfRegistration
{
    /// <summary>
    /// Answers whether an e-mail address has a registered installation of a product, and takes registrations.
    /// No installation is registered here and every registration is refused.
    /// </summary>
    public class RegistrationService
    {
        public bool IsRegistered(string email, string productName)
        {
            return false;
        }

        public bool Register(string email, string affiliate, string productName)
        {
            return false;
        }
    }
}
