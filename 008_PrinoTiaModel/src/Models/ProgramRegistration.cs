/*
 * Pairs a ProgramInformation with a local activation flag and a first-launch timestamp; this is
 * the record RegistrationManager reads and stores per app id and version. Equality and hashing
 * consider only the program information and the activation flag, and FirstLaunchDateTime takes no
 * part in either.
 */
using Newtonsoft.Json;
using System;

namespace PrinoTia.Model.Models
{
    public class ProgramRegistration
    {
        [JsonProperty]
        public ProgramInformation ProgramInformation { get; private set; }

        [JsonProperty]
        public bool IsActivated { get; set; }

        [JsonProperty]
        public DateTime FirstLaunchDateTime { get; set; }

        /// <summary>
        /// A null appInformation throws ArgumentNullException from the ProgramInformation
        /// constructor. New registrations start unactivated.
        /// </summary>
        public ProgramRegistration(AbCommons.Models.AppInformation appInformation)
        {
            ProgramInformation = new ProgramInformation(appInformation);
            IsActivated = false;
        }

        [JsonConstructor]
        private ProgramRegistration()
        {
        }

        public override bool Equals(object obj)
        {
            var programRegistration = obj as ProgramRegistration;

            if (programRegistration == null)
            {
                return false;
            }

            var informationEquals = false;
            var isActivated = false;

            // When both sides have program information, this delegates to object.Equals, which
            // calls ProgramInformation.Equals. Otherwise the result is true only when both sides
            // lack program information.
            if (programRegistration.ProgramInformation != null && ProgramInformation != null)
            {
                informationEquals = Equals(programRegistration.ProgramInformation, ProgramInformation);
            }
            else
            {
                if (programRegistration.ProgramInformation == null)
                {
                    informationEquals = false;
                }

                if (ProgramInformation == null)
                {
                    informationEquals = false;
                }

                if (ProgramInformation == null && programRegistration.ProgramInformation == null)
                {
                    informationEquals = true;
                }
            }
            // The activation flags must match as well, so an activated and an unactivated copy of
            // the same program are unequal.
            isActivated = programRegistration.IsActivated == IsActivated;

            return informationEquals && isActivated;
        }

        public override int GetHashCode()
        {
            var hash = 13;

            if (ProgramInformation != null)
            {
                hash = (hash * 7) + ProgramInformation.GetHashCode();
            }

            hash = (hash * 7) + IsActivated.GetHashCode();

            return hash;
        }
    }
}
