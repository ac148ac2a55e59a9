namespace PrinoTia.Model.Providers.Interfaces
{
    public interface IEmailValidationProvider
    {
        bool IsEmailValid(string email);
    }
}
