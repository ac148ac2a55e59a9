using System;

namespace PowerNow.Model
{
    /// <summary>
    /// Persisted in PowerNowConfiguration.json; the whole object is rewritten on every change.
    /// </summary>
    public class PowerNowConfiguration
    {
        public DateTime LastActivation { get; set; }

        public PowerNowConfiguration()
        {
            LastActivation = DateTime.Now;
            IsActive = false;
            IsAuto = false;
            // Starts empty rather than null so restore can iterate without a check.
            this.OldServiceConfiguration = new CurrentService[0];
        }


        /// <summary>
        /// The constructor sets the same defaults again.
        /// </summary>
        public bool IsActive { get; set; } = false;
        
        public bool IsAuto { get; set; } = false;

		//contains the services which are affected, with the original state.
		//do not save the current state of the service
		public CurrentService[] OldServiceConfiguration { get; set; }
    }
}
