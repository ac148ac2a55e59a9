/*
 * Reads once, in the constructor, whether the current Windows Firewall profile is enabled, using
 * the HNetCfg.FwMgr COM object; any failure there propagates, and getFirewallBackupSolution
 * catches it.
 */
using AbLog.Interfaces;
using NetFwTypeLib;
using System;

namespace SystemCrawler
{
    class FireWallManager
    {
        private Boolean? _isWinFWEnabled;

        public FireWallManager()
        {
            Type policyType = Type.GetTypeFromProgID("HNetCfg.FwMgr");

            INetFwMgr fwManager = (INetFwMgr)Activator.CreateInstance(policyType);

            _isWinFWEnabled = fwManager.LocalPolicy.CurrentProfile.FirewallEnabled;
        }

        public Boolean? IsWinFWEnabled
        {
            get { return _isWinFWEnabled; }
            set { _isWinFWEnabled = value; }
        }
    }
}
