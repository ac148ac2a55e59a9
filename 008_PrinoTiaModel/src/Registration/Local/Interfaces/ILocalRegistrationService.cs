using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local.Interfaces
{
    public interface ILocalRegistrationService
    {
        string GetLocalUserEmail();

        User GetLocalUser();

        void AddLocalUser(User user);

        bool IsMajorVersionActivated(int appId, double version);

        ProgramRegistration GetProgramRegistration(int appId, double version);

        void AddProgramRegistration(ProgramRegistration programRegistration);

        void UpdateProgramRegistration(ProgramRegistration programRegistration);
    }
}
