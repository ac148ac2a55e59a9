namespace PrinoTia.Model.Enums
{
    public enum RegistrationStatus
    {
        Registered,
        Unregistered,
        WaitingForActivation
    }
}
