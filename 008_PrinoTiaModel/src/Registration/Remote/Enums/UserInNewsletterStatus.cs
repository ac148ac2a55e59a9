namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum UserInNewsletterStatus
    {
        Ok,
        NotInNewsletter,
        /// <summary>The server gave no readable answer.</summary>
        Failed
    }
}
