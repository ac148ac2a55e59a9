using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    public class SendActivationLinkResponse
    {
        public SendActivationLinkResponse(ActivationLinkStatus activationLinkStatus, string userEmail)
        {
            ActivationLinkStatus = activationLinkStatus;
            UserEmail = userEmail;
        }

        public ActivationLinkStatus ActivationLinkStatus { get; }

        public string UserEmail { get; }
    }
}
