/*
 * Monitors value changes under the current user's Internet Explorer Main registry key and notifies
 * when the homepage read back differs from the last one seen, offering to restore the previous
 * value. Start records the homepage and starts a RegistryMonitor, whose RegChanged events go to
 * KeyValueChanged. That handler compares the new value against LastHomepage, updates it and hands
 * a revert callback to BalloonHelper.
 */
using System;
using Microsoft.Win32;
using AbSettings;
using TTCommons;
using TTCommons.Utils;
using TTBackgroundGuard.Utils;
using ToolbarTerminator.Utils; // Required for HomepageHelper
using RegistryUtils;

namespace TTBackgroundGuard.Watcher
{
    internal class IeHomepageWatcher : IGenericWatcher
    {
        private const string WatcherName = "Internet Explorer Hompage Watcher";
        private RegistryMonitor _registryWatcher;

        public void Start()
        {
            if (!InstallManager.IsBrowserInstalled(BrowserType.InternetExplorer)) return;

            LastHomepage = HomepageHelper.GetIeHomepage();

            RegistryKey rootKey = RegistryHelper.OpenRegKey("HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Main", false);
            // Without the key no monitor is created, so _registryWatcher stays null and Stop
            // returns at its null check.
            if (rootKey == null)
            {
                return;
            }
           
             // The Value filter raises events for value edits inside the key, which is where the
             // homepage value lives.
             _registryWatcher = new RegistryMonitor(rootKey) { RegChangeNotifyFilter = RegChangeNotifyFilter.Value };
            _registryWatcher.RegChanged += KeyValueChanged;
            _registryWatcher.Start();
            G.log(WatcherName + " started!");
        }

        private void KeyValueChanged(object sender, EventArgs eventArgs)
        {
            string currentHomepage = HomepageHelper.GetIeHomepage();
            if (string.IsNullOrWhiteSpace(currentHomepage)) return;
            if (string.Equals(LastHomepage, currentHomepage, StringComparison.OrdinalIgnoreCase)) return;

            string resetHomepage = LastHomepage;
            LastHomepage = currentHomepage;

            G.log(WatcherName + ": Homepage changed!!!");
            BalloonHelper.NotifyHomepageChanged(BrowserType.InternetExplorer, currentHomepage, false, () =>
            {
                G.log("Reverted!");
                // Restored before SetIeHomepage, so the registry change that the write raises
                // reads the old value back, matches, and is not reported.
                LastHomepage = resetHomepage;
                ToolbarTerminator.Utils.HomepageHelper.SetIeHomepage(resetHomepage);
            });
        }

        private string LastHomepage { get; set; }

        public void Stop()
        {
            if (_registryWatcher == null) return;

            _registryWatcher.Stop();

            G.log(WatcherName + " stopped!");
        }
    }
}
