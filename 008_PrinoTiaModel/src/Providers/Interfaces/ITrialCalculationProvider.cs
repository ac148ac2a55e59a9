using PrinoTia.Model.Models;

namespace PrinoTia.Model.Providers.Interfaces
{
    public interface ITrialCalculationProvider
    {
        int GetDaysUntilProgramExpires(ProgramRegistration programRegistration, int days);
    }
}
