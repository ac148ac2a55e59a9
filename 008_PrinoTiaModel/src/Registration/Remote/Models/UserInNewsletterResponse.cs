using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class UserInNewsletterResponse
    {
        public UserInNewsletterResponse(UserInNewsletterStatus userInNewsletterStatus)
        {
            UserInNewsletterStatus = userInNewsletterStatus;
        }

        public UserInNewsletterStatus UserInNewsletterStatus { get; }
    }
}
