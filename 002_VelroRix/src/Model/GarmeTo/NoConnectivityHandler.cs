namespace VelroRix.Model.GarmeTo {
    using global::AbApi.Models;

    /// <summary>
    /// Runs after the update server has answered and refreshes an online status still marked offline.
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
