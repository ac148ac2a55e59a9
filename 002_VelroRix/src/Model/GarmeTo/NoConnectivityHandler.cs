namespace VelroRix.Model.GarmeTo {
    using global::AbApi.Models;

    /// <summary>
    /// Runs when connectivity is lost and refreshes the online status.
    /// </summary>
    public class NoConnectivityHandler : AbApiEventHandler {

        public NoConnectivityHandler() { }

        public override void Prepare() { }

        public override bool Validate() { return true; }

        public override void ExecuteInternal() {
            // Only refreshes when the manager already reports offline, so an online state is left
            // unchanged.
            if (!App.DataHubManager.IsOnline) {
                App.DataHubManager.UpdateOnlineStatus();
            }
        }
    }
}
