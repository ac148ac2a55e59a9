namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum ActivationLinkStatus
    {
        Created,
        /// <summary>The server gave no readable answer.</summary>
        Failed
    }
}
