// Stand-in for the Windows Firewall COM interop types (hnetcfg.dll, HNetCfg.FwMgr), which no package serves: the members the crawler calls, as plain interfaces. The firewall object can't be cast to them, so the crawler's COM query ends in its catch and it keeps its registry and service answers.
namespace NetFwTypeLib
{
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; set; }
    }
}
