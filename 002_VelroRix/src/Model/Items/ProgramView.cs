/*
 * States a program entry can show; zero means Unknown.
 */
namespace VelroRix.Model.Items
{
    public enum ProgramView : int
    {
        Unknown = 0,
        UpdatesAvailable = 1,
        BuyUpdates = 2,
        Installed = 3,
        NotInstalled = 4
    }
}
