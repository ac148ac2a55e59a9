using PrinoTia.Model.Models;
using PrinoTia.Model.Providers.Interfaces;
using System;

namespace PrinoTia.Model.Providers
{
    public class TrialCalculationProvider : ITrialCalculationProvider
    {
        /// <summary>
        /// The trial runs from the first launch stored in the program's registration record; without a record
        /// it has not begun. The result turns negative once the trial is over.
        /// </summary>
        public int GetDaysUntilProgramExpires(ProgramRegistration programRegistration, int days)
        {
            if (programRegistration == null)
            {
                return days;
            }

            return days - (DateTime.Now.Date - programRegistration.FirstLaunchDateTime.Date).Days;
        }
    }
}
