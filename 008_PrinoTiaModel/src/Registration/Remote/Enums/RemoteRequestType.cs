namespace PrinoTia.Model.Registration.Remote.Enums
{
    public enum RemoteRequestType
    {
        Post,
        Get
    }
}
